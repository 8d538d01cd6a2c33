/*
 * Static helpers for random picks, clock and month text, nearest-waypoint search by NavMesh path
 * length, and delayed calls. They also cover collection and type shortcuts, culture-aware dates,
 * per-chapter values and bilinear texture resizing. Several of them read game singletons such as
 * Localization and ChaptersSettings.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Globalization;

public static class Misc
{

	public static T RandomElement<T>(this IEnumerable<T> _collection)
	{
		// Null or empty input returns default(T) instead of throwing; otherwise the sequence is
		// copied to an array and one index is drawn.
		if(_collection == null || !_collection.Any())
		{
			return default(T);
		}
		else
		{
			return RandomElement(_collection.ToArray());
		}
	}

	public static T RandomElement<T>(T[] _array)
	{
		if(_array == null || !_array.Any())
		{
			return default(T);
		}

		// The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
		// length minus one.
		return _array[Random.Range(0, _array.Count())];
	}

	/// <summary>
	/// Hours do not wrap at 24: 90061 seconds gives 25:01:01.
	/// </summary>
	internal static string FormatTimeHMS(int seconds)
	{
		int hours = seconds / 3600;
		int minutes = (seconds / 60) % 60;
		int secs = seconds % 60;

		string timeString = string.Empty;
		timeString += hours.ToString("00") + ":";
		timeString += minutes.ToString("00") + ":";
		timeString += secs.ToString("00");

		return timeString;
	}
    /// <summary>
    /// Seconds are dropped, not rounded, so 3599 seconds gives 00:59.
    /// </summary>
    internal static string FormatTimeHM(int seconds)
    {
        int hours = seconds / 3600;
        int minutes = (seconds / 60) % 60;

        string timeString = string.Empty;
        timeString += hours.ToString("00") + ":";
        timeString += minutes.ToString("00");

        return timeString;
    }


	/// <summary>
	/// An empty list gives index 0 and the indexer throws ArgumentOutOfRangeException; a null list
	/// throws as well.
	/// </summary>
	public static T RandomElement<T>( List<T> _list )
	{
		return _list[Random.Range(0, _list.Count)];
	}

	/// <summary>
	/// Keeps waypoints that are free or already held by this NPC, then picks the nearest by path
	/// length over all NavMesh areas.
	/// </summary>
	public static WayPoint GetNearestValid(this IEnumerable<WayPoint> _way_points, Vector3 _from, Npc _holder)
	{
		return _way_points.Where(w=> w.Holder == null || w.Holder == _holder ).GetNearestValid(_from);
	}

	public static WayPoint GetNearestValid(this IEnumerable<WayPoint> _way_points, Vector3 _from, int _mask = -1)
	{
		return _way_points.GetNearest(_from, _mask);
	}

	/// <summary>
	/// OrderBy computes one NavMesh path per waypoint. Unreachable points sort last at
	/// float.MaxValue, but when none are reachable, the stable sort still returns the first one. An
	/// empty set gives null.
	/// </summary>
	static WayPoint GetNearest(this IEnumerable<WayPoint> _way_points, Vector3 _from, int _mask = -1)
	{
		return 
			_way_points
			.OrderBy(w => w.DistanceTo(_from, _mask) )
			.FirstOrDefault();
	}

	/// <summary>
	/// Walking distance is the sum of the segments between path corners: corners (0,0,0), (3,0,0),
	/// (3,0,4) give 3 + 4 = 7. A partial path or no path gives float.MaxValue, and a mask of -1
	/// allows every area.
	/// </summary>
	static float DistanceTo(this WayPoint wp, Vector3 to, int mask = -1)
	{
		UnityEngine.AI.NavMeshPath path = new UnityEngine.AI.NavMeshPath();
		bool hasPath = UnityEngine.AI.NavMesh.CalculatePath(to, wp.transform.position, mask, path);
		if (hasPath && path.status == UnityEngine.AI.NavMeshPathStatus.PathComplete)
		{
			float dist = 0.0f;
			int cornerCount = path.corners.Length;
			if (cornerCount > 1)
			{
				for (int i = 1; i < cornerCount; i++)
				{
					dist += Vector3.Distance(path.corners[i], path.corners[i - 1]);
				}
			}
			return dist;
		}
		else
		{
			return float.MaxValue;
		}
	}

	public static void DelayedAction (this MonoBehaviour o, float sec, System.Action action, bool real_time=false)
	{
		o.StartCoroutine(DelayCoroutine(sec, action, real_time));
	}

	/// <summary>
	/// With real_time, the wait uses unscaled time and so ends even at time scale zero; otherwise
	/// WaitForSeconds follows scaled time.
	/// </summary>
	static IEnumerator DelayCoroutine(float sec, System.Action action, bool real_time)
	{
		if(real_time)
		{
			float start_time = Time.unscaledTime;
			while(Time.unscaledTime < start_time + sec)
			{
				yield return new YieldInstruction();
			}
		}
		else
		{
			yield return new WaitForSeconds(sec);
		}
		action();
	}

	public static void NextFrame(this MonoBehaviour o, System.Action action)
	{
		o.StartCoroutine(NextFrame(action));
	}

	/// <summary>
	/// The first wait ends at the end of the current frame and the second at the end of the next
	/// one, so the action runs after that next frame has rendered.
	/// </summary>
	static IEnumerator NextFrame(System.Action action)
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		action();
	}

	/// <summary>
	/// Returns the localized temperament name; any other enum value gives the fixed text "Unknown".
	/// </summary>
	public static string ConvertToString( this NPCType.NPCTypes type )
	{
		switch (type)
		{
			case NPCType.NPCTypes.Holeric:
				return LC.T(317);
			case NPCType.NPCTypes.Melancholic:
				return LC.T(318);
			case NPCType.NPCTypes.Phlegmatic:
				return LC.T(316);
			case NPCType.NPCTypes.Sanguine:
				return LC.T(315);
			default:
				return "Unknown";
		}
	}

	/// <summary>
	/// Expects a month from 1 to 12 (3 maps to index 2); all twelve names are looked up on every
	/// call, and any other number gives a fixed error text.
	/// </summary>
	public static string MonthToString( int month )
	{
		string[] months = new string[]
		{
			LC.T(131),
			LC.T(132),
			LC.T(133),
			LC.T(134),
			LC.T(135),
			LC.T(136),
			LC.T(137),
			LC.T(138),
			LC.T(139),
			LC.T(140),
			LC.T(141),
			LC.T(142),
		};

		if(month > 0 && month <= months.Length)
		{
			return months[month - 1];
		}
		else
		{
			return "Error month number";
		}
	}

	/// <summary>
	/// Each axis uses Mathf.Approximately, whose tolerance scales with the values' size rather than
	/// being a fixed distance.
	/// </summary>
	public static bool Approximately(Vector3 v1, Vector3 v2)
	{
		return (Mathf.Approximately(v1.x, v2.x) && Mathf.Approximately(v1.y, v2.y) && Mathf.Approximately(v1.z, v2.z));
	}
	
	public static bool Approximately(Vector2 v1, Vector2 v2)
	{
		return (Mathf.Approximately(v1.x, v2.x) && Mathf.Approximately(v1.y, v2.y));
	}
   
	public static void Modify<T>(this IEnumerable<T> _collection, System.Action<T> _modifier)
	{
		foreach(var t in _collection)
		{
			_modifier(t);
		}
	}

	public static void ModifyIndexed<T>(this IEnumerable<T> _collection, System.Action<T, int> _modifier)
	{
		int i = 0;
		foreach(var t in _collection)
		{
			_modifier(t,i++);
		}
	}

	public static IEnumerable<T> Append<T>(this IEnumerable<T> _collection, T element)
	{
		return _collection.Concat(new T[] { element });
	}

	/// <summary>
	/// Resources.FindObjectsOfTypeAll also returns prefabs and other assets; IsInScene keeps only
	/// objects whose scene has root objects, which means a loaded scene.
	/// </summary>
	public static IEnumerable<T> GetAllObjectsInScene<T>() where T : MonoBehaviour
	{
		return Resources.FindObjectsOfTypeAll<T>().Where(IsInScene);
	}
	
	/// <summary>
	/// "d" is the short date pattern and "G" is the short date with long time, both in the culture
	/// of the current game language.
	/// </summary>
	public static string ToString(this System.DateTime _this, bool withTime)
	{
		string format;
		if (!withTime)
			format = "d";
		else
			format = "G";
		var culture = new CultureInfo(Localization.instance.currentLanguage.ToCultureName());
		return _this.ToString(format,culture);
	}
	
	/// <summary>
	/// Falls back to en-US when the language is not among the supported languages.
	/// </summary>
	public static string ToCultureName(this SystemLanguage _this)
	{
		var lang = Localization.instance.m_Settings.SupportedLanguages.FirstOrDefault( l=> l.Lang == _this );
		if(lang == null)
			return "en-US";
		return lang.CultureName;
	}
	
	/// <summary>
	/// Ticks are 100 ns, so dividing by 10000 gives whole milliseconds, and the result is written
	/// through Debug.LogError.
	/// </summary>
	public static void MeasureTime(System.Action action, string message = "")
	{
		var time = System.DateTime.Now.Ticks;
		action();
		Debug.LogError(string.Format("{0} Execution time: {1} ms",message, (System.DateTime.Now.Ticks - time) / 10000L));
	}
	
	/// <summary>
	/// With one side negative, the other side sets a uniform ratio: a 200x100 texture with height
	/// 50 scales by 0.5 to 100x50. Both negative returns null. Each pixel samples the source
	/// bilinearly at its lower-left UV, in the same format and with no mipmaps.
	/// </summary>
	public static Texture2D ScaleToSize(this Texture2D _this,  int width = -1, int height = -1)
	{
		if (width < 0 && height < 0)
			return null;
		
		if (width < 0)
			return _this.Scale((float)height / (float)_this.height);
		
		if (height < 0)
			return _this.Scale((float)width / (float)_this.width);
			
		Texture2D img = new Texture2D(width, height, _this.format, false);
		for (int i = 0; i < img.height; i++)
		{
			for (int j = 0; j < img.width; j++)
			{
				Color newColor = _this.GetPixelBilinear((float)j / (float)img.width, (float)i / (float)img.height);
				img.SetPixel(j, i, newColor);
			}
		}
		img.Apply();
		return img;
	}
	
	/// <summary>
	/// The int cast truncates, so width 101 at ratio 0.5 becomes 50.
	/// </summary>
	public static Texture2D Scale(this Texture2D _this, float ratio)
	{
		return _this.ScaleToSize((int)(_this.width * ratio), (int)(_this.height * ratio));
	}
	
	/// <summary>
	/// Builds the hierarchy path from the root down, such as Root/Panel/Button.
	/// </summary>
	public static string GetFullName(this Component _this)
	{
		var path = _this.name;
		for(Transform t = _this.transform.parent; t; t = t.parent)
		{
			path = t.name + "/" + path;
		}
		return path;
	}


	/// <summary>
	/// Returns the entry for the current chapter, or _this when the dictionary is null or has no
	/// entry for that chapter.
	/// </summary>
	public static T GetChapterValue<T>(this T _this, Dictionary<ChaptersSettings.Chapters, T> chaptersValues)
	{
		var currentChapter = BalanceSingleton<ChaptersSettings>.instance.CurrentChapter;
		return chaptersValues != null && chaptersValues.ContainsKey(currentChapter)
			? chaptersValues[currentChapter]
			: _this;
	}
	
	   
	/// <summary>
	/// Creates the dictionary when it is null, which is why it is passed by ref, then stores value
	/// under the current chapter, replacing any earlier entry.
	/// </summary>
	public static void SetChapterValue<T>(this T _this, ref Dictionary<ChaptersSettings.Chapters, T> chaptersValues, T value)
	{
		if (chaptersValues == null)
			chaptersValues = new Dictionary<ChaptersSettings.Chapters, T>();

		chaptersValues[BalanceSingleton<ChaptersSettings>.instance.CurrentChapter] = value;
	}
	
	/// <summary>
	/// The instance ID is appended after the name Instantiate gives the clone, so clones of one
	/// object get distinct names.
	/// </summary>
	public static T InstantiateWithUniqueName<T>(this T objectToInstantiate) where T : Object
	{
		var clone = Object.Instantiate(objectToInstantiate);
		clone.name = clone.name + clone.GetInstanceID();
		return clone;
	}

	public static bool Is<T> ( this object _this )
	{
		return _this is T;
	}

	public static bool IsNot<T> ( this object _this )
	{
		return !Is<T>(_this);
	}

	static bool IsInScene < T >( T behaviour ) where T : MonoBehaviour
	{
		return behaviour.gameObject.scene.rootCount > 0;
	}
}
