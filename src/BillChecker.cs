using System.Collections.Generic;
using UnityEngine;

public class BillChecker : BehaviourSingleton<BillChecker>, SaveLoadHandler 
{
	public class Bill
	{
		public int Money;
		public string Description;
		public float Time;
		public float Ramaining;
		public bool Shown;
	}
	private ObservableList<Bill> m_Bills = new ObservableList<Bill>();

	public IObservableCollection<Bill> bills
	{
		get
		{
			return m_Bills;
		}
	}

	public BillWindow Window;

	public void AddBill( int money, string desc, float time )
	{
		m_Bills.Add( new Bill() { Money = money, Description = desc, Time = time, Ramaining = time });
		BehaviourSingleton<Popup>.instance.AddCommon( "$19693", () => { BehaviourSingleton<Book>.instance.OpenBillsPage(); } );
		UpdateGlow();
	}

	public void PayBill( Bill bill )
	{
		BehaviourSingleton<Funds>.instance.AddMoney(-bill.Money);
		m_Bills.Remove( bill );
	}

	void Start ()
	{
	}

	void Update()
	{
		var delta = BehaviourSingleton<TimeManager>.instance.gameTimeDelta;
		foreach (var bill in m_Bills)
		{
			if (bill.Ramaining > 0)
			{
				bill.Ramaining -= delta;
			}
			else
			{
				Window.Show(bill.Description, bill.Money);
				m_Bills.Remove(bill);
				break;
			}
		}

	}

	private void UpdateGlow()
	{
		foreach( var bill in m_Bills )
			if( !bill.Shown )
			{
				BehaviourSingleton<Book>.instance.OnAddBill();
				break;
			}
	}

	#region SaveLoadHandler

	void SaveLoadHandler.OnLoad(Queue<object> data)
	{
		int count = (int)data.Dequeue();
		while( count-->0 )
			m_Bills.Add((Bill)data.Dequeue());

		UpdateGlow();
	}

	void SaveLoadHandler.OnSave(Queue<object> data)
	{
		data.Enqueue(m_Bills.Count);
		foreach( var bill in m_Bills )
			data.Enqueue(bill);
	}

	string SaveLoadHandler.HandlerID()
	{
		return SaveLoadManager.GetUID( gameObject );
	}

	#endregion
}
