/*
 * Holds a tenant characterisation filed by the player and grades it against the live game state.
 * The constructor records the claimed fields and the in-game time. Check then compares the claims
 * with the NPC, its apartment and its dossier. It returns a ReportResult holding the verdict, a
 * message built from tokens, and the names of the confirmed evidence. CalculateAward turns an
 * evidence count into a payout.
 */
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
		// The report date is the game time when this characteristic was created, not the time when
		// Check runs.
		date = BehaviourSingleton<TimeManager>.instance.DateTime;
	}

	public ReportResult Check(int num)
	{
		string message = "$833 ";
		bool valid = false;
		// Confirmed interests are the ones that are both claimed here and present in the NPC's
		// dossier. A null NPC has none.
		DossierInterest[] confirmedInterests = npc == null ? new DossierInterest[0] : BehaviourSingleton<Dossier>.instance.GetDossier(npc).interests.Intersect(interests).ToArray();
		// The checks run in a fixed order, and only the first one that fails appends its token, so
		// the message names a single mismatch.
		if (npc == null || !Apartment.GetAllRoomers().Any((Npc n) => n.Data.Equals(npc.Data)))
		{
			message += "$13605";
		}
		else if (!LC.T(578).Equals(department))
		{
			message += "$838";
		}
		else if (apartment != npc.apartment.number)
		{
			message += "$834";
		}
		else if (npc.Data.Gender != gender)
		{
			message += "$835";
		}
		else if (!npc.Job.Equals(job))
		{
			message += "$837";
		}
		else if (confirmedInterests.Length != 0)
		{
			// valid can only become true in this branch. A report whose claims all match but which
			// has no confirmed interests comes back invalid and gets no extra token. A null spouse
			// claims that the NPC lives alone.
			IEnumerable<Npc> flatmates = npc.apartment.roomers.Where((Npc n) => !n.Equals(npc));
			valid = (spouse != null) ? flatmates.Contains(spouse) : (!flatmates.Any());
			if (!valid)
			{
				message += "$836";
			}
		}
		if (valid)
		{
			confirmedInterests.Modify(delegate(DossierInterest i)
			{
				i.usedInCharacteristic = true;
			});
		}
		// Each evidence name comes from the interest's item, or else from its action. Interests
		// with neither are dropped.
		string[] evidences = confirmedInterests.Select(delegate(DossierInterest i)
		{
			if (i.item != null)
			{
				return i.item.name;
			}
			return (!(i.action != null)) ? null : i.action.name;
		}).Where((string i) => i != null).ToArray();
		return new ReportResult(num, valid, npc, department, message, date, apartment, ReportResult.RaportType.Characteristic, evidences, ReportResult.NpcPunishment.None, false);
	}

	public static int CalculateAward(int evidencesCount)
	{
		// The award is n times CharacteristicAward plus CharacteristicAwardCoefficient times
		// 1+2+…+n. For n = 3 that is 3·award + 6·coefficient, and n = 0 gives 0.
		return evidencesCount * BalanceSingleton<GameSettings>.instance.CharacteristicAward + BalanceSingleton<GameSettings>.instance.CharacteristicAwardCoefficient * Enumerable.Range(1, evidencesCount).Sum();
	}
}
