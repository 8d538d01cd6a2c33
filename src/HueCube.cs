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
    int groupCount = this.pb.sharedIndices.Length;
    Color[] groupColors = new Color[groupCount];
    for (int group = 0; group < groupCount; ++group)
      groupColors[group] = HueCube.HSVtoRGB((float) group / groupCount * 360f, 1f, 1f);
    Color[] colors = this.pb.colors;
    for (int group = 0; group < this.pb.sharedIndices.Length; ++group)
    {
      // Every vertex index in a shared group gets the same colour, so coincident vertices match.
      foreach (int vertex in this.pb.sharedIndices[group].array)
        colors[vertex] = groupColors[group];
    }
    this.pb.SetColors(colors);
    this.pb.Refresh();
  }

  private static Color HSVtoRGB(float h, float s, float v)
  {
    if (s == 0f)
      return new Color(v, v, v, 1f);
    h /= 60f;
    float f = h - Mathf.Floor(h);
    float p = v * (1f - s);
    float q = v * (1f - s * f);
    float t = v * (1f - s * (1f - f));
    float r;
    float g;
    float b;
    // The sector is the integer part of h / 60. Hues here stay below 360, so the sector is 0–5,
    // and the default case handles sector 5.
    switch ((int) h)
    {
      case 0:
        r = v;
        g = t;
        b = p;
        break;
      case 1:
        r = q;
        g = v;
        b = p;
        break;
      case 2:
        r = p;
        g = v;
        b = t;
        break;
      case 3:
        r = p;
        g = q;
        b = v;
        break;
      case 4:
        r = t;
        g = p;
        b = v;
        break;
      default:
        r = v;
        g = p;
        b = q;
        break;
    }
    return new Color(r, g, b, 1f);
  }
}
