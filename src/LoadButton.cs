/*
 * Fills one save entry from a SaveLoadData record: the preview image cropped to the placeholder
 * sprite's aspect, the date, the name and a coloured mode label. A click closes the enclosing
 * SavesWindow and then loads that save.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class LoadButton : MonoBehaviour
{
    public Image Screenshot;
    public Text Date;
    public Text Name;
    public Button Button;
    public Text ModeText;
    public string [] ModeNames;
    public Color [] ModeColors;

    private SaveLoadData m_Data;
    private Texture2D m_Texture;

    public void Init(SaveLoadData data)
    {
        m_Data = data;
        SavesWindow window = GetComponentInParent<SavesWindow>();
        // m_Texture owns the decoded preview so that OnDestroy can free it, and LoadImage resizes
        // the 2x2 texture to the image's size.
        Texture2D texture = m_Texture = new Texture2D(2,2);
        texture.LoadImage(m_Data.preview);
        Vector3 size = Screenshot.sprite.bounds.size;
        float ratio = size.x / size.y;
        // A 320x240 preview under a 16:9 sprite keeps 180 rows, cutting 30 from the top and 30
        // from the bottom; a wider image gives a negative value, which is clamped to 0.
        float extraHeight = texture.height - texture.width / ratio;
        extraHeight = Mathf.Clamp(extraHeight, 0, extraHeight);
        Screenshot.sprite = Sprite.Create(
            texture,
            new Rect(0, extraHeight / 2, texture.width, texture.height - extraHeight),
            Vector2.zero);
        Screenshot.preserveAspect = false;
        Date.text = Misc.ToString(data.dateTime.FromUtcBinary(), true);
        Name.text = LC.T(Path.GetFileNameWithoutExtension(m_Data.name), true);
        ModeText.text = ModeNames[data.mode];
        ModeText.color = ModeColors[data.mode];
        Button.onClick.AddListener(() =>
            {
                window.Close();
                SaveLoadController.instance.Load(m_Data);
            });
    }

    void Start()
    {
    }

    void Update()
    {
    }

    void OnDestroy()
    {
        Destroy(m_Texture);
    }
}
