/*
 * Runs the startup splash sequence and then loads the main menu. If the localization controller
 * requests a load notice, that animation plays first and the localization's logo id is recorded;
 * otherwise logos start at once. Logos show one at a time in array order, each advanced by an
 * animation callback, skipping entries that have an id other than the recorded one. After the last
 * logo, StartGame disables this component and loads the main menu scene asynchronously.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LogoController : MonoBehaviour {

    [Serializable]
    public struct LogoById {
        public string Id;
        public GameObject Logo;
    }

    public GameObject LoadNotice;
    public Text LoadNoticeText;
    public bool AllLogosShowedFlag;
    [SerializeField]
    ChaptersSettings m_ChaptersSettings;

    public LogoById[] Logos;
    private string m_LogoId;

    private int m_CurrendLogoIdx = -1;
    public bool StartGamePermissionFlag = false;

    void Start() {
        // Windows smaller than 100 pixels on either side are reset to 640x480 windowed.
        if (Screen.width < 100 || Screen.height < 100) {
            Screen.SetResolution(640, 480, false);
        }

        if (ServicesController.IsLocalizationController() && ServicesController.GetLocalizationController().LoadNotice) {
            StartLoadNotice();

            m_LogoId = ServicesController.GetLocalizationController().LocalizationSettings.LogoId;
        } else {
            StartNextLogo();
        }
    }

    public void OnLogoAnimationFinished(string state) {
        if (state == "load_notice_finish") {
            LoadNotice.SetActive(false);
        }

        StartNextLogo();
    }

    void StartLoadNotice() {
        LoadNoticeText.text = ServicesController.GetLocalizationController().LocalizationSettings.LoadNotice;
        LoadNotice.GetComponent<Animator>().enabled = true;
    }
    public void StartGame() {
        // Disabling the component stops its per-frame updates while the main menu scene loads.
        enabled = false;
        ChaptersSettings.instance.CurrentSettings.LoadSceneAsync(ChapterSettings.SceneTypes.MainMenu);
    }

    void StartNextLogo() {
        // Hides the previous logo; the index starts at -1, so the first call has nothing to hide.
        if (m_CurrendLogoIdx >= 0) {
            Logos[m_CurrendLogoIdx].Logo.SetActive(false);
        }

        m_CurrendLogoIdx++;
        if (m_CurrendLogoIdx < Logos.Length) {
	        var logo = Logos[m_CurrendLogoIdx];
	        var logoId = logo.Id;
	        // Entries without an id show for every localization. When no load notice ran, m_LogoId
	        // stays null, so every entry with an id is skipped.
	        if (!string.IsNullOrEmpty(logoId) && logoId != m_LogoId) {
		        StartNextLogo();
	        }
	        else {
		        logo.Logo.SetActive(true);
	        }
        } else {
            AllLogosShowedFlag = true;
            StartGame();
        }
    }

    void Update () {
	
	}
}
