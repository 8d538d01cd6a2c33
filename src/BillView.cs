/*
 * Shows one bill: Init fills the localized description and the amount, marks the bill as shown and
 * wires the pay button to the callback. Update shows the remaining time in hours and drives the
 * animator.
 */
using UnityEngine;
using UnityEngine.UI;

public class BillView : MonoBehaviour
{
	public Text Money;
	public Text Description;
	public Button Pay;
	public Text TimeText;
	public Animator TimeAnimator;
	BillChecker.Bill m_Bill;

	public void Init(BillChecker.Bill bill, System.Action pay_callback)
	{
		this.Description.text = LC.T(bill.Description);
		this.Money.text = "$ " + bill.Money;
		bill.Shown = true;

		Pay.onClick.AddListener(() =>
		{
			pay_callback();
		});
		m_Bill = bill;
	}


	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		// Ramaining is divided by 3600 and rounded up, so a remaining of 5400 shows 2.
		TimeText.text = Mathf.CeilToInt(m_Bill.Ramaining / 3600f).ToString();
		if (TimeAnimator)
		{
			// koeff grows from 0 toward 1 as the remaining time runs out against Time.
			TimeAnimator.SetFloat("koeff", 1 - m_Bill.Ramaining / m_Bill.Time);
		}
	}
}
