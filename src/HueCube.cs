/*
 * Generates a ProBuilder unit cube and colours it. Each shared-vertex group gets its own hue,
 * spread evenly around the colour wheel, and every vertex in a group gets that group's colour. The
 * mesh is then refreshed. HSVtoRGB uses the standard six-sector HSV-to-RGB conversion.
 */
using UnityEngine;

public class HueCube : MonoBehaviour
{
  private pb_Object pb;

  private void Start()
  {
    this.pb = pb_Shape_Generator.CubeGenerator(Vector3.one);
    int length = this.pb.sharedIndices.Length;
    Color[] colorArray = new Color[length];
    for (int index = 0; index < length; ++index)
      colorArray[index] = HueCube.HSVtoRGB((float) index / (float) length * 360f, 1f, 1f);
    Color[] colors = this.pb.colors;
    for (int index1 = 0; index1 < this.pb.sharedIndices.Length; ++index1)
    {
      // Every vertex index in a shared group gets the same colour, so coincident vertices match.
      foreach (int index2 in this.pb.sharedIndices[index1].array)
        colors[index2] = colorArray[index1];
    }
    this.pb.SetColors(colors);
    this.pb.Refresh();
  }

  private static Color HSVtoRGB(float h, float s, float v)
  {
    if ((double) s == 0.0)
      return new Color(v, v, v, 1f);
    h /= 60f;
    float f = h - (float) (int) Mathf.Floor(h);
    float num1 = v * (1f - s);
    float num2 = v * (1f - s * f);
    float num3 = v * (1f - s * (1f - f));
    float r;
    float g;
    float b;
    // The sector is the integer part of h / 60. Hues here stay below 360, so the sector is 0–5,
    // and the default case handles sector 5.
    switch ((int) h)
    {
      case 0:
        r = v;
        g = num3;
        b = num1;
        break;
      case 1:
        r = num2;
        g = v;
        b = num1;
        break;
      case 2:
        r = num1;
        g = v;
        b = num3;
        break;
      case 3:
        r = num1;
        g = num2;
        b = v;
        break;
      case 4:
        r = num3;
        g = num1;
        b = v;
        break;
      default:
        r = v;
        g = num1;
        b = num2;
        break;
    }
    return new Color(r, g, b, 1f);
  }
}
