using System;
using System.Collections.Generic;
using System.Linq;

public class Characteristic
{
	public Npc npc { get; private set; }

	public int num { get; private set; }

	public string department { get; private set; }

	public int apartment { get; private set; }

	public NPCData.NPCGender gender { get; private set; }

	public Npc spouse { get; private set; }

	public Job job { get; private set; }

	public DossierInterest[] interests { get; private set; }

	public DateTime date { get; private set; }

	public Characteristic(Npc npc, string department, int apartment, NPCData.NPCGender gender, Npc spouse, Job job, DossierInterest[] interests)
	{
		this.npc = npc;
		this.department = department;
		this.apartment = apartment;
		this.gender = gender;
		this.spouse = spouse;
		this.job = job;
		this.interests = interests;
		date = BehaviourSingleton<TimeManager>.instance.DateTime;
	}

	public ReportResult Check(int num)
	{
		string text = "$833 ";
		bool flag = false;
		DossierInterest[] array = npc == null ? new DossierInterest[0] : BehaviourSingleton<Dossier>.instance.GetDossier(npc).interests.Intersect(interests).ToArray();
		if (npc == null || !Apartment.GetAllRoomers().Any((Npc n) => n.Data.Equals(npc.Data)))
		{
			text += "$13605";
		}
		else if (!LC.T(578).Equals(department))
		{
			text += "$838";
		}
		else if (apartment != npc.apartment.number)
		{
			text += "$834";
		}
		else if (npc.Data.Gender != gender)
		{
			text += "$835";
		}
		else if (!npc.Job.Equals(job))
		{
			text += "$837";
		}
		else if (array.Length != 0)
		{
			IEnumerable<Npc> enumerable = npc.apartment.roomers.Where((Npc n) => !n.Equals(npc));
			flag = (spouse != null) ? enumerable.Contains(spouse) : (!enumerable.Any());
			if (!flag)
			{
				text += "$836";
			}
		}
		if (flag)
		{
			array.Modify(delegate(DossierInterest i)
			{
				i.usedInCharacteristic = true;
			});
		}
		string[] evidences = array.Select(delegate(DossierInterest i)
		{
			if (i.item != null)
			{
				return i.item.name;
			}
			return (!(i.action != null)) ? null : i.action.name;
		}).Where((string i) => i != null).ToArray();
		return new ReportResult(num, flag, npc, department, text, date, apartment, ReportResult.RaportType.Characteristic, evidences, ReportResult.NpcPunishment.None, false);
	}

	public static int CalculateAward(int evidencesCount)
	{
		return evidencesCount * BalanceSingleton<GameSettings>.instance.CharacteristicAward + BalanceSingleton<GameSettings>.instance.CharacteristicAwardCoefficient * Enumerable.Range(1, evidencesCount).Sum();
	}
}
