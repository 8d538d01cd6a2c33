/*
 * Keeps a dropdown in step with the localization system. The options are every supported
 * language's string id, in SupportedLanguages order, and the selection follows the current
 * language. Picking an entry switches the language.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(DropdownEx))]
public class LocalizationChanger : MonoBehaviour {
    DropdownEx m_Dropdown;

    void Awake() {
        m_Dropdown = GetComponent<DropdownEx>();
        m_Dropdown.onValueChanged.AddListener(OnValueChanged);
        // OnEnable doubles as the language-change handler, so options and selection are rebuilt
        // whenever the language changes; OnDestroy unsubscribes it.
        Localization.OnLocalizationChange += OnEnable;
    }

    void OnDestroy() {
        Localization.OnLocalizationChange -= OnEnable;
    }

    void OnEnable() {
        List<DropdownEx.OptionData> options = new List<DropdownEx.OptionData>();
        foreach (var lang in Localization.instance.m_Settings.SupportedLanguages) {
            options.Add(new DropdownEx.OptionData(lang.SreID));
        }
        m_Dropdown.options = options;
        m_Dropdown.value = Localization.instance.m_Settings.SupportedLanguages.IndexOf(Localization.instance.m_Settings.GetLanguage(Localization.instance.currentLanguage));
    }

    void OnValueChanged(int idx) {
        // The index maps straight into SupportedLanguages because the options were added in that
        // order.
        Localization.instance.ChangeLocalization(Localization.instance.m_Settings.SupportedLanguages[idx].Lang);
    }

    void Update() {
    }
}
