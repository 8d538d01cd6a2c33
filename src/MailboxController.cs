/*
 * Mailbox hub that pages report to through its actions, which Start wires to private handlers. The
 * handlers track unread sides by page name, toggle the new-mail indicator and play a random page
 * sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MailboxController : BehaviourSingleton<MailboxController>
{
	/// <summary>
	/// Initialised with empty lambdas so callers can invoke them without null checks.
	/// </summary>
	public Action OnNewMail = () => { };
	public Action<string, bool> OnMailboxUpdated = (string name, bool faceSide) => { };
	public Action<string, bool> OnPageViewed = (string name, bool faceSide) => { };
	public Action OnMailWindowOpened = () => { };

	public GameObject NewMailIndicator;
	public AudioClip[] Sounds;

	AudioSource m_Audio;

	Dictionary<string, bool> m_UnreadedPages = new Dictionary<string, bool>();

	public void NewMail()
	{
		OnNewMail();
		NewMailIndicator.SetActive(true);
	}

	void PageViewed(string name, bool faceSide)
	{
		QuestManager.instance.InvokeCondition<ReadMailCondition>(name, faceSide);
		// The key is the page name plus the side, so page "a" viewed on its back side gives the
		// key "aback".
		m_UnreadedPages[name + (!faceSide ? "back" : "face")] = false;
		m_Audio.clip = Misc.RandomElement(Sounds);
		m_Audio.Play();
	}

	void NewMail(string name, bool faceSide)
	{
		m_UnreadedPages[name + (!faceSide ? "back" : "face")] = true;
		NewMailIndicator.SetActive(true);
	}

	void MailWindowOpened()
	{
		NewMailIndicator.SetActive(false);
	}

	void Start()
	{
		OnPageViewed += PageViewed;
		OnMailboxUpdated += NewMail;
		OnMailWindowOpened += MailWindowOpened;
		m_Audio = GetComponent<AudioSource>();
	}

	void Update()
	{
	}
}
