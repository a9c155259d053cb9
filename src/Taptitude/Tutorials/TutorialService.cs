/*
 * Runs the game's tutorials and stores each one's completed and known flags, acting as the data
 * context of a cloud storage system through Load and Save. StartTutorial puts a new TutorialScreen
 * on the overlay and wraps the tutorial's Begin sequence in a SequenceProcessor. Update advances
 * that processor every frame until it completes or the player leaves the expected game, and
 * EndTutorial then removes the overlay. The Dialog properties, IgnoreDialogChanges,
 * WantsGamePaused, ShowDialog and HideDialog all go through _screen, which exists only between
 * StartTutorial and EndTutorial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Layout;
using Taptitude.Descriptors;
using Taptitude.Screens;
using Taptitude.Storage;
using MiveNix.Screens;
using MiveNix.Util;
namespace Taptitude.Tutorials
{
  public class TutorialService : GameEngineComponent, IDataContext
  {
    private List<TutorialBase> _tutorials = new List<TutorialBase>();
    private bool _abortTutorialIfExit;
    private TutorialBase _activeTutorial;
    private SequenceProcessor _activeTutorialProcessor;
    private string _currentGame;
    private TutorialScreen _screen;
    private StorageSystem _storage;
    private bool _wantsGamePaused;
    /// <summary>
    /// LoadGameState sets it, and NotifyLevelActivated runs it once and then clears it.
    /// </summary>
    private Action pendingLevelActivationAction;

    public int CompletedTutorialCount
    {
      get
      {
        return Enumerable.Count<TutorialBase>(Enumerable.Where<TutorialBase>((IEnumerable<TutorialBase>) this._tutorials, (Func<TutorialBase, bool>) (t => t.HasCompleted)));
      }
    }

    public string DesiredGameState { get; private set; }

    public string DialogButton1
    {
      get
      {
        return this._screen.Button1;
      }
      set
      {
        this._screen.Button1 = value;
      }
    }

    public string DialogButton2
    {
      get
      {
        return this._screen.Button2;
      }
      set
      {
        this._screen.Button2 = value;
      }
    }

    public string DialogHeader
    {
      get
      {
        return this._screen.Header;
      }
      set
      {
        this._screen.Header = value;
      }
    }

    public Frame DialogIcon
    {
      get
      {
        return this._screen.Icon;
      }
      set
      {
        this._screen.Icon = value;
      }
    }

    public string DialogMessage
    {
      get
      {
        return this._screen.Message;
      }
      set
      {
        this._screen.Message = value;
      }
    }

    public object GoalArg { get; set; }

    public string GoalResult { get; set; }

    /// <summary>
    /// Setting it back to false always rebuilds the dialog once, which ends a batch of changes made
    /// while it was true.
    /// </summary>
    public bool IgnoreDialogChanges
    {
      get
      {
        return this._screen.IgnoreChanges;
      }
      set
      {
        this._screen.IgnoreChanges = value;
        if (value)
          return;
        this._screen.RecreateDialog();
      }
    }

    public Action<bool> OnDialogButtonPressed
    {
      get
      {
        return this._screen.OnButtonPressed;
      }
      set
      {
        this._screen.OnButtonPressed = value;
      }
    }

    public Action<string, object> OnEvent { get; set; }

    public TaptitudeGame TaptitudeGame { get; private set; }

    public int TutorialCount
    {
      get
      {
        return this._tutorials.Count;
      }
    }

    /// <summary>
    /// Also dims the tutorial screen's background, so pausing and dimming stay in step.
    /// </summary>
    public bool WantsGamePaused
    {
      get
      {
        return this._wantsGamePaused;
      }
      set
      {
        this._wantsGamePaused = value;
        this._screen.DimBackground = value;
      }
    }

    private bool IsTutorialActive
    {
      get
      {
        return this._activeTutorial != null;
      }
    }

    public TutorialService(TaptitudeGame game)
      : base((GameEngine) game)
    {
      this.TaptitudeGame = game;
      this._tutorials.Add((TutorialBase) new MemoryMatchBasicTutorial(game));
      this._tutorials.Add((TutorialBase) new ShapeNinjaBasicTutorial(game));
      this._tutorials.Add((TutorialBase) new ElematchBasicTutorial(game));
      this._tutorials.Add((TutorialBase) new CoinMinerBasicTutorial(game));
      this._tutorials.Add((TutorialBase) new MahjongBasicTutorial(game));
      this._tutorials.Add((TutorialBase) new MoonMinerBasicTutorial(game));
      this._storage = ServiceCache<CloudStorageManager>.Get((GameEngine) game).GetStorageSystem(CloudStorageManager.TutorialStorageName);
      // Loading starts with an empty completion callback; the stored flags arrive through Load.
      this._storage.LoadAsync((IDataContext) this, (Action) (() => {}));
    }

    /// <summary>
    /// Clearing the processor stops Update from advancing the tutorial. The dialog fields are set
    /// while changes are ignored, so the screen is rebuilt once when IgnoreDialogChanges returns to
    /// false. The ok button then ends the tutorial without marking it complete.
    /// </summary>
    public void AbortTutorial()
    {
      this._activeTutorialProcessor = (SequenceProcessor) null;
      this.IgnoreDialogChanges = true;
      this.WantsGamePaused = true;
      this.DialogIcon = new Frame(this._screen.Content.Load<Texture2D>("Images\\FishFeeder\\UpgradeReady"));
      this.DialogMessage = "You've wondered off track.  Aborting tutorial.";
      this.DialogHeader = "Yikes!";
      this.DialogButton1 = (string) null;
      this.DialogButton2 = "ok";
      this.OnDialogButtonPressed = (Action<bool>) (b => this.EndTutorial(false));
      this.IgnoreDialogChanges = false;
      this.ShowDialog();
    }

    public ItemBase BuildTutorialButton(string scope, ScreenLayer layer)
    {
      SubPageButton subPageButton = new SubPageButton(layer, "Tutorials", this.TaptitudeGame.ZoomUIFont);
      subPageButton.Icon = new Frame(((GameEngine) this.TaptitudeGame).Content.Load<Texture2D>("Images\\tutorial"));
      // The sub-page is rebuilt on each press. With a null scope it lists every tutorial;
      // otherwise it lists only tutorials whose Scope matches. When nothing matches, it shows a
      // single "No Tutorials Found" item.
      subPageButton.Pressed += (EventHandler)((s, e) =>
      {
        IEnumerable<TutorialBase> tutorialBases = this._tutorials;
        if (scope != null)
          tutorialBases = Enumerable.Where<TutorialBase>(tutorialBases, (Func<TutorialBase, bool>) (t => t.Scope == scope));
        Page page = new Page(layer, "Tutorials");
        Group group = new Group(layer, this.TaptitudeGame.ZoomUIFont);
        page.AddGroup(group);
        bool flag = false;
        foreach (TutorialBase tutorial in tutorialBases)
        {
          // A local copy, so each button's handler captures its own tutorial rather than the
          // shared loop variable.
          TutorialBase tutorial1 = tutorial;
          ZoomUIButton zoomUiButton = new ZoomUIButton(layer, tutorial1.DisplayName, this.TaptitudeGame.ZoomUIFont);
          zoomUiButton.Icon = tutorial1.GetIcon(layer.Screen.Content);
          zoomUiButton.Pressed += (EventHandler) ((s2, e2) => this.StartTutorial(tutorial1.SerializeName));
          group.AddItem((ItemBase) zoomUiButton);
          flag = true;
        }
        if (!flag)
        {
          SuperSubpageButton superSubpageButton = new SuperSubpageButton(layer, "No Tutorials Found", this.TaptitudeGame.ZoomUIFont);
          superSubpageButton.SetValue1("coming soon...");
          superSubpageButton.HideArrow = true;
          group.AddItem((ItemBase) superSubpageButton);
        }
        subPageButton.SubPage = page;
      });
      return (ItemBase) subPageButton;
    }

    public void EndTutorial(bool complete)
    {
      // Calling this with no active tutorial throws.
      if (this._activeTutorial == null)
        throw new Exception();
      // Only a completed run marks the tutorial and writes storage; an abort leaves HasCompleted
      // as it was.
      if (complete)
      {
        this._activeTutorial.HasCompleted = true;
        this.FlushStorage();
      }
      this._activeTutorial = (TutorialBase) null;
      this._activeTutorialProcessor = (SequenceProcessor) null;
      // Resetting this makes the exit check in Update return early when Update itself has just
      // ended the tutorial.
      this._abortTutorialIfExit = false;
      this._currentGame = (string) null;
      this.TaptitudeGame.ScreenManager.OverlayScreen = (Screen) null;
      this._screen = (TutorialScreen) null;
    }

    public void Load(XElement root)
    {
      // Every tutorial starts as new, and only those stored as known are cleared, so a tutorial
      // missing from the data stays new. Elements with an unmatched name are skipped. Each element
      // needs Name, Complete and Known attributes, because reading a missing one throws.
      foreach (TutorialBase tutorialBase in this._tutorials)
        tutorialBase.IsNew = true;
      using (IEnumerator<XElement> enumerator = root.Elements().GetEnumerator())
      {
        while (((IEnumerator) enumerator).MoveNext())
        {
          XElement current = enumerator.Current;
          string name = current.Attribute("Name").Value;
          TutorialBase tutorialBase = Enumerable.FirstOrDefault<TutorialBase>(Enumerable.Where<TutorialBase>((IEnumerable<TutorialBase>) this._tutorials, (Func<TutorialBase, bool>) (t => t.SerializeName == name)));
          if (tutorialBase != null)
          {
            tutorialBase.HasCompleted = (bool) current.Attribute("Complete");
            if ((bool) current.Attribute("Known"))
              tutorialBase.IsNew = false;
          }
        }
      }
    }

    public void NotifyEvent(string eventName, object arg = null)
    {
      if (this.OnEvent == null)
        return;
      this.OnEvent(eventName, arg);
    }

    public void Save(XElement root)
    {
      using (IEnumerator<TutorialBase> enumerator = this._tutorials.GetEnumerator())
      {
        while (((IEnumerator) enumerator).MoveNext())
        {
          TutorialBase current = enumerator.Current;
          // Known is written as the inverse of IsNew, and Load reverses it.
          XElement xelement = new XElement((XName) "Tutorial", new object[3]
          {
            (object) new XAttribute("Name", (object) current.SerializeName),
            (object) new XAttribute("Complete", (object) current.HasCompleted),
            (object) new XAttribute("Known", (object) !current.IsNew)
          });
          root.Add((object) xelement);
        }
      }
    }

    public void StartTutorial(string name)
    {
      TutorialBase tutorialBase = Enumerable.FirstOrDefault<TutorialBase>(Enumerable.Where<TutorialBase>((IEnumerable<TutorialBase>) this._tutorials, (Func<TutorialBase, bool>) (t => t.SerializeName == name)));
      // An unknown name throws before any screen is created.
      if (tutorialBase == null)
        throw new ArgumentException("name");
      this._screen = new TutorialScreen(this.TaptitudeGame.ScreenManager);
      this.TaptitudeGame.ScreenManager.OverlayScreen = (Screen) this._screen;
      // The new flag is cleared and saved right away, so the tutorial counts as seen even if it is
      // never finished.
      if (tutorialBase.IsNew)
      {
        tutorialBase.IsNew = false;
        this.FlushStorage();
      }
      this._activeTutorial = tutorialBase;
      // The processor's context is the tutorial itself.
      this._activeTutorialProcessor = new SequenceProcessor(tutorialBase.Begin(this._screen.Content));
      this._activeTutorialProcessor.Context = (object) tutorialBase;
    }

    public override void Update(GameEngineTime time)
    {
      if (this._activeTutorialProcessor == null)
        return;
      this._activeTutorialProcessor.ProcessNext((float) time.ElapsedGameTime.TotalSeconds);
      if (this._activeTutorialProcessor.IsComplete)
        this.EndTutorial(true);
      // The exit check applies only after LoadGameState asked for it. The tutorial continues while
      // the countdown runs, or while the current screen is a game screen whose level ID equals
      // _currentGame. Any other screen, such as a menu, aborts it.
      if (!this._abortTutorialIfExit)
        return;
      Screen currentScreen = this.TaptitudeGame.ScreenManager.CurrentScreen;
      if (currentScreen is CountDownScreen)
        return;
      TaptitudeGameScreen gameScreen = currentScreen as TaptitudeGameScreen;
      if (gameScreen != null && !(gameScreen.LevelDescriptor.ID != this._currentGame))
        return;
      this.AbortTutorial();
    }

    internal void HideDialog()
    {
      this._screen.Hide();
    }

    internal void LoadGameState(string game, string state, bool abortTutorialIfExit, Action onComplete)
    {
      this.DesiredGameState = state;
      this.pendingLevelActivationAction = onComplete;
      LevelDescriptor levelDescriptor = Enumerable.First<LevelDescriptor>(Enumerable.Where<LevelDescriptor>((IEnumerable<LevelDescriptor>) this.TaptitudeGame.LevelManager.AllLevels, (Func<LevelDescriptor, bool>) (l => l.ID == game)));
      // First throws if no level has this ID. The current screen is asked to exit to a countdown
      // screen that wraps a newly created screen for the level.
      this.TaptitudeGame.ScreenManager.CurrentScreen.RequestExit(new ExitRequestEventArgs((Screen) new CountDownScreen(this.TaptitudeGame.ScreenManager, levelDescriptor.Create(this.TaptitudeGame.ScreenManager, levelDescriptor))));
      this._abortTutorialIfExit = abortTutorialIfExit;
      this._currentGame = game;
    }

    internal void NotifyLevelActivated()
    {
      // Does nothing when no action is pending; the action runs before the field is cleared.
      if (this.pendingLevelActivationAction == null)
        return;
      this.pendingLevelActivationAction();
      this.pendingLevelActivationAction = (Action) null;
    }

    internal void ShowDialog()
    {
      this._screen.Show();
    }

    private void FlushStorage()
    {
      // Marks the store dirty before asking it to flush, with this service as the data context.
      this._storage.IsDirty = true;
      this._storage.FlushAsync((IDataContext) this);
    }
  }
}
