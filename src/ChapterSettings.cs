using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using AssetBundles;

public class ChapterSettings
{
	public enum SceneTypes
	{
		MainMenu,
		Cutscene,
		Game,
		FinalComics
	}

	public bool LoadFromBundle;

	public string Name = string.Empty;
	public string Description = string.Empty;
	
	[FullInspector.InspectorHideIf( FullInspector.fiLogicalOperator.AND, "HideBundleName" )]
	public string BundleName = string.Empty;

	public Dictionary<SceneTypes, string> ScenesNames = new Dictionary<SceneTypes, string>();

	public AsyncSceneLoadOperation LoadSceneAsync( SceneTypes sceneType )
	{
		var levelName = ScenesNames[sceneType];

		if( LoadFromBundle )
		{
			return new AsyncSceneLoadOperation( AssetBundleManager.LoadLevelAsync(BundleName, levelName, false ) );
		}

		return new AsyncSceneLoadOperation( SceneManager.LoadSceneAsync(levelName) );
	}
	
	private bool HideBundleName
	{
		get
		{
			return !LoadFromBundle;
		}
	}
}

public class ChaptersSettings : BalanceSingleton<ChaptersSettings>
{
	public enum Chapters
	{
		Main,
		BlissfulSleep
	}

	[SerializeField] private Chapters currentChapter;

	[SerializeField]
	private readonly Dictionary<Chapters, ChapterSettings> Settings = new Dictionary<Chapters, ChapterSettings>();

	public ChapterSettings CurrentSettings
	{
		get
		{
			return Settings[CurrentChapter];
		}
	}

	public Chapters CurrentChapter
	{
		get
		{
			return currentChapter;
		}
		set
		{
			currentChapter = value;
			ChapterChanged();

			NPCData.AllNpcData = null;
			NPCAction.AllNpcActions = null;
		}
	}

	public event System.Action ChapterChanged = () => { };

	private void OnValidate()
	{
		if(System.Enum.GetValues(typeof(Chapters)).Cast<Chapters>().Any(c => !Settings.ContainsKey(c)))
		{
			Debug.LogError("Chapters settings don't contains all chapters!");
		}
	}
}
