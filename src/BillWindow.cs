/*
 * Collects charges into one payment dialog. Each Show pauses time, adds its amount to a running
 * total and opens the window. Pay, or gamepad Action1, releases every pause taken, subtracts the
 * total from Funds and closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class BillWindow : MonoBehaviour
{
	public Text Reason;
	public Text Money;
	public Text Receiver;
	public string ReceiverTextMain;
	public string ReceiverTextBlissfulDream;
	int m_Money;

	int m_ShowCount = 0;

	void Awake()
	{
		Receiver.text = BalanceSingleton<ChaptersSettings>.instance.CurrentChapter == ChaptersSettings.Chapters.Main ? ReceiverTextMain : ReceiverTextBlissfulDream;
	}

	void Update()
	{
		if (InputService.IsGamepad())
		{
			if (InputService.action.Action1.WasReleased)
				this.Pay();
		}
	}

	public void Show(string reason, int money)
	{
		// Each Show adds one pause, so Pay must release one pause for each call.
		m_ShowCount++;

		TimeManager.instance.Pause(true);
		GetComponent<CloseableWindow>().AddToStack();
		GuiManager.instance.FocusCenter(GetComponent<WindowOutline>(), true, true);
		gameObject.SetActive(true);
		this.Reason.text = reason;
		// The total adds up across Shows, so charges of 10 and 5 show 15.
		this.Money.text = (m_Money += money).ToString();
	}
	public void Pay()
	{
		// Two Shows before a Pay leave m_ShowCount at 2, which gives two Pause(false) calls.
		while (m_ShowCount > 0)
		{
			m_ShowCount--;
			TimeManager.instance.Pause(false);
		}
		
		Funds.instance.AddMoney(-m_Money);
		m_Money = 0;
		GetComponent<CloseableWindow>().RemoveFromStack();
		GuiManager.instance.CloseMiddle();
		gameObject.SetActive(false);
	}
}
