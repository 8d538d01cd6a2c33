/*
 * Keeps a score for each ending path and plays the game's final sequences. ChangeValue adds points
 * during play. One of the ending triggers then sets an outcome flag and starts EndGameAsync, which
 * fades out and loads the final comic scene. Once that scene has loaded, the private EndGame
 * pushes the flags and the highest-scoring value of each ending into that scene's animator.
 * FamilyMemberDeath and FamilyMemberDeathFinish must be called as a pair, because the first saves
 * the camera and music settings that the second restores.
 */
using FullInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EndGameController : BaseBehavior, SaveLoadHandler
{
    public enum BlissfulDreamEndings
    {
        Blackmail,
        Contract,
        EscapeMoney,
        EscapeNoMoney,
        Euthanasia
    }

    public enum FamilyMember
    {
        Wife,
        Son,
        Daughter
    }

    public static EndGameController instance { get; private set; }

    public Animator FadeInAnimator;
    public Animator FamilyDeathAnimator;
    public RawImage FamilyDeathCutscene;

    public List<EndGame> Endings;

    private Dictionary<BlissfulDreamEndings, bool> m_BlissfulDreamEndings = new Dictionary<BlissfulDreamEndings, bool>();
    private bool m_Death;
    private bool m_Arrest;
    private bool m_NoMansSky;
    private bool m_Explosion;

    private bool m_ShowDebug = false;
    private float m_FarClipingTmp;
    private float m_SmoothTimeTmp;

    /// <summary>
    /// The first instance becomes the singleton and survives scene loads, so it is still running
    /// when EndGameAsync reaches the final comic scene. Any later copy is destroyed at once.
    /// </summary>
    private void Start()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    private void Update()
    {
        // The overlay shows only while Left Alt and N are both held down.
        m_ShowDebug = Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.N);
    }

    private void OnGUI()
    {
        if (!Debug.isDebugBuild)
        {
            return;
        }

        // Each ending's name goes on its own row, with its values listed under it and indented 30
        // pixels. Rows are 20 pixels apart and the first one sits at y = 40.
        if (m_ShowDebug)
        {
            int colX = 250;
            int rowY = 20;

            const int colW = 200;
            const int rowH = 20;

            const int paddingX = 30;
            const int paddingY = 20;

            for (int i = 0; i < Endings.Count; ++i)
            {
                rowY += paddingY;
                GUI.Label(new Rect(colX, rowY, colW, rowH), Endings[i].Name);
                for (int j = 0; j < Endings[i].Values.Count; ++j)
                {
                    rowY += paddingY;
                    GUI.Label(new Rect(paddingX + colX, rowY, colW, rowH), Endings[i].Values[j].Value.ToString() + " - " + Endings[i].Values[j].Id.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Adds the amount to every value with a matching id, in all endings. It returns true when
    /// nothing matched, so a true result means failure.
    /// </summary>
    public bool ChangeValue(EndGame.EndGameIds id, int vlaue)
    {
        bool error = true;
        Misc.Modify(Endings, e =>
        {
            Misc.Modify(e.Values, v =>
            {
                if (v.Id == id)
                {
                    v.Value += vlaue;
                    error = false;
                }
            });
        });

        return error;
    }

    private void EndGame(Animator animator)
    {
        animator.SetBool("Death", m_Death);
        animator.SetBool("Arrest", m_Arrest);
        animator.SetBool("NoMansSky", m_NoMansSky);
        animator.SetBool("Explosion", m_Explosion);

        // DLC
        Misc.Modify(Enum.GetValues(typeof(BlissfulDreamEndings)).Cast<BlissfulDreamEndings>(), e =>
        {
            bool value = false;
            m_BlissfulDreamEndings.TryGetValue(e, out value);
            animator.SetBool(Enum.GetName(typeof(BlissfulDreamEndings), e), value);
        });

        foreach (var game in Endings)
        {
            int max = 0;
            int maxIndex = 0;
            // Picks the first index holding the largest value, counting only values above zero.
            // For values 3, 5, 5 this gives index 1. If every value is zero or negative, it gives
            // 0.
            for (int i = 0; i < game.Values.Count; ++i)
            {
                if (game.Values[i].Value > max)
                {
                    max = game.Values[i].Value;
                    maxIndex = i;
                }
            }

            animator.SetInteger(game.Name, maxIndex);
        }
    }

    [InspectorButton]
    public void EndGame()
    {
        StartCoroutine(EndGameAsync());
    }

    [InspectorButton]
    public void Death()
    {
        // The flags are set before the coroutine starts because EndGame reads them only after the
        // scene load ends. Nothing ever clears them.
        m_Death = true;
        StartCoroutine(EndGameAsync());
    }

    [InspectorButton]
    public void Arrest()
    {
        m_Arrest = true;
        StartCoroutine(EndGameAsync());
    }

    public void FamilyMemberDeath(FamilyMember member)
    {
        BehaviourSingleton<SceneGui>.instance.AccelerationOff();
        // The current smoothing time and far clip plane are stored so FamilyMemberDeathFinish can
        // restore them. A second call before that would overwrite them with the changed values.
        m_SmoothTimeTmp = BehaviourSingleton<MusicPlayer>.instance.SmoothTime;
        BehaviourSingleton<MusicPlayer>.instance.SmoothTime = 0;
        BehaviourSingleton<MusicPlayer>.instance.PlayTheEndTrack();
        BehaviourSingleton<MusicPlayer>.instance.PauseSounds();

        FamilyDeathAnimator.gameObject.SetActive(true);
        // The cutscene animator receives the enum order: Wife 0, Son 1, Daughter 2.
        FamilyDeathAnimator.SetInteger("Member", (int)member);

        Misc.Modify(FamilyDeathAnimator.gameObject.GetComponentsInChildren<SkeletonAnimation>(true), a =>
        {
            a.Reset();
            // Unscaled time keeps the Spine animations playing after the TimeManager pause below.
            a.UnscaledTime = true;
        });

        m_FarClipingTmp = Camera.main.farClipPlane;
        Camera.main.farClipPlane = 1;
        FamilyDeathCutscene.gameObject.SetActive(true);

        BehaviourSingleton<TimeManager>.instance.Pause(true);
    }

    public void FamilyMemberDeathFinish()
    {
        BehaviourSingleton<TimeManager>.instance.Pause(false);
        Camera.main.farClipPlane = m_FarClipingTmp;

        BehaviourSingleton<MusicPlayer>.instance.PlayNormalTrack();
        BehaviourSingleton<MusicPlayer>.instance.UnpauseSounds();
        BehaviourSingleton<MusicPlayer>.instance.SmoothTime = m_SmoothTimeTmp;

        FamilyDeathCutscene.gameObject.SetActive(false);
        FamilyDeathAnimator.gameObject.SetActive(false);
    }

    [InspectorButton]
    public void NoMansSky()
    {
        m_NoMansSky = true;
        StartCoroutine(EndGameAsync());
    }

    [InspectorButton]
    public void Explosion()
    {
        m_Explosion = true;
        StartCoroutine(EndGameAsync());
    }

    [InspectorButton]
    public void FamilyMemberDeathDaughter()
    {
        FamilyMemberDeath(FamilyMember.Daughter);
    }

    [InspectorButton]
    public void FamilyMemberDeathSon()
    {
        FamilyMemberDeath(FamilyMember.Son);
    }

    [InspectorButton]
    public void FamilyMemberDeathWife()
    {
        FamilyMemberDeath(FamilyMember.Wife);
    }

    [InspectorButton]
    public void DlcBlackmail()
    {
        DlcEndGame(BlissfulDreamEndings.Blackmail);
    }

    [InspectorButton]
    public void DlcContract()
    {
        DlcEndGame(BlissfulDreamEndings.Contract);
    }

    [InspectorButton]
    public void DlcEscapeMoney()
    {
        DlcEndGame(BlissfulDreamEndings.EscapeMoney);
    }

    [InspectorButton]
    public void DlcEscapeNoMoney()
    {
        DlcEndGame(BlissfulDreamEndings.EscapeNoMoney);
    }

    [InspectorButton]
    public void DlcEuthanasia()
    {
        DlcEndGame(BlissfulDreamEndings.Euthanasia);
    }

    public void DlcEndGame(BlissfulDreamEndings ending)
    {
        m_BlissfulDreamEndings[ending] = true;
        StartCoroutine(EndGameAsync());
    }

    private IEnumerator EndGameAsync()
    {
        BehaviourSingleton<SceneGui>.instance.AccelerationOff();
        FadeInAnimator.SetTrigger("fade_in");
        
        // The wait uses real time so it still runs when time is paused. It lasts the FadeIn clip's
        // length plus one second.
        yield return new WaitForSecondsRealtime(FadeInAnimator.runtimeAnimatorController.animationClips.FirstOrDefault(c => c.name == "FadeIn").length + 1f);
        
        // Game time stays frozen while the comic scene loads. Afterwards it is set to 1, not to
        // its earlier value.
        Time.timeScale = 0;
        var load = BalanceSingleton<ChaptersSettings>.instance.CurrentSettings.LoadSceneAsync(ChapterSettings.SceneTypes.FinalComics);

        while(!load.isDone)
        {
            // The coroutine checks the load once per yield until it reports done.
            yield return new YieldInstruction();
        }

        Time.timeScale = 1;
        FadeInAnimator.SetTrigger("fade_out");

        // The animator is looked up by name in the newly loaded scene.
        EndGame(GameObject.Find("EndGameSequence").GetComponent<Animator>());
    }

    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        // OnLoad must take items off the queue in the same order they were added here. It then
        // replaces the whole list, including its scores.
        data.Enqueue(Endings);
    }

    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        Endings = (List<EndGame>)data.Dequeue();
    }

    string SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }
}
