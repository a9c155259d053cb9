/*
 * Builds and animates a tutorial dialog on the overlay layer: a bordered panel with an optional
 * header, icon, message and up to two buttons, plus a tab beside it. Each content setter stores
 * its value and, unless IgnoreChanges is set, calls RecreateDialog. RecreateDialog discards
 * everything on the overlay layer and rebuilds it from the fields. Callers batch several changes
 * by setting IgnoreChanges, assigning values, then rebuilding. Show and Hide slide the dialog and
 * tab between off-screen and on-screen left margins. RecreateDialog places both at the margin that
 * matches _isShowing, so a rebuild keeps them where they were.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Layout;
using Taptitude.Screens;
using MiveNix.Screens;
using MiveNix.Util;
namespace Taptitude.Tutorials
{
  public class TutorialScreen : Screen
  {
    /// <summary>
    /// Left margins for the dialog and tab in each state. The dialog is 420 wide, so -450 puts its
    /// right edge at -30, fully off a 480-wide screen, while 30 leaves 30 on each side.
    /// </summary>
    private float _hiddenOffset = -450f;
    private float _hiddenTabOffset = -10f;
    private float _showingOffset = 30f;
    private float _showingTabOffset = -110f;
    private string _button1;
    private string _button2;
    private Element _dialog;
    private bool _dim;
    private string _header;
    private Frame _icon;
    /// <summary>
    /// Starts false, so a new dialog is built off-screen until Show is called.
    /// </summary>
    private bool _isShowing;
    private string _message;
    private Element _showTab;

    public string Button1
    {
      get
      {
        return this._button1;
      }
      set
      {
        this._button1 = value;
        if (this.IgnoreChanges)
          return;
        this.RecreateDialog();
      }
    }

    public string Button2
    {
      get
      {
        return this._button2;
      }
      set
      {
        this._button2 = value;
        if (this.IgnoreChanges)
          return;
        this.RecreateDialog();
      }
    }

    public bool DimBackground
    {
      get
      {
        return this._dim;
      }
      set
      {
        this._dim = value;
        if (this.IgnoreChanges)
          return;
        this.RecreateDialog();
      }
    }

    public string Header
    {
      get
      {
        return this._header;
      }
      set
      {
        this._header = value;
        if (this.IgnoreChanges)
          return;
        this.RecreateDialog();
      }
    }

    public Frame Icon
    {
      get
      {
        return this._icon;
      }
      set
      {
        this._icon = value;
        if (this.IgnoreChanges)
          return;
        this.RecreateDialog();
      }
    }

    /// <summary>
    /// When true, the setters only store their values and skip the rebuild.
    /// </summary>
    public bool IgnoreChanges { get; set; }

    public string Message
    {
      get
      {
        return this._message;
      }
      set
      {
        this._message = value;
        if (this.IgnoreChanges)
          return;
        this.RecreateDialog();
      }
    }

    /// <summary>
    /// Receives false for the first button and true for the second; presses are ignored while it is
    /// null.
    /// </summary>
    public Action<bool> OnButtonPressed { get; set; }

    public TutorialScreen(ScreenManager screenManager)
      : base(screenManager)
    {
    }
    public void RecreateDialog()
    {
      // Clearing both the layout tree and the sprite tree makes each call a full rebuild, so
      // earlier buttons and their handlers are dropped.
      this.OverlayLayer.LayoutManager.RootElement.Children.Clear();
      this.OverlayLayer.SpriteManager.Root.Children.Clear();
      // The half-transparent black rectangle covers the whole 480 by 800 screen. It is added
      // before the layout root's sprite, so the dialog's sprite follows it in the root's children.
      if (this._dim)
      {
        RectangleSprite rectangleSprite = new RectangleSprite();
        rectangleSprite.Width = 480f;
        rectangleSprite.Height = 800f;
        rectangleSprite.Position = new Vector2(240f, 400f);
        rectangleSprite.Color = Color.Black * 0.5f;
        this.OverlayLayer.SpriteManager.Root.Children.Add((Sprite) rectangleSprite);
      }
      this.OverlayLayer.SpriteManager.Root.Children.Add(this.OverlayLayer.LayoutManager.RootElement.Sprite);
      // The tab is created at the offset matching the dialog's current slide state.
      this._showTab = new ShowTab(this);
      this._showTab.Margin = new Thickness(this._isShowing ? this._showingTabOffset : this._hiddenTabOffset, 650f, 0.0f, 0.0f);
      this.OverlayLayer.LayoutManager.RootElement.Children.Add(this._showTab);
      this._dialog = new Element();
      this._dialog.Margin = new Thickness(this._isShowing ? this._showingOffset : this._hiddenOffset, 500f, 0.0f, 0.0f);
      // num4 = 150 - 10 - 64 = 76, so the first button's span of 64 + 10 + 76 matches the 150
      // width of the second button. num6 = 420 - 10 - 64 - 10 - 10 = 326, the width the message
      // wraps to.
      float left1 = 64f;
      float num1 = 10f;
      float num2 = 150f;
      float num3 = 60f;
      float num4 = num2 - num1 - left1;
      float num5 = 60f;
      float width1 = 420f;
      float num6 = width1 - num1 - left1 - num1 - num1;
      float num7 = 0.0f;
      TextFlow textFlow = (TextFlow) null;
      // The message is measured first with unlimited height, because its height decides how tall
      // its grid row must be. The text is spliced into an XML element, so it must be valid XML
      // content or XElement.Parse throws.
      if (this._message != null)
      {
        textFlow = new TextFlow(this.Content);
        textFlow.Content = XElement.Parse("<Text Font=\"Fonts\\TaptitudeZoomUI\" Color=\"White\" Scale=\"0.5\">" + this._message + "</Text>");
        textFlow.Measure(new Vector2(num6, float.PositiveInfinity));
        num7 = textFlow.DesiredSize.Y;
      }
      // num8 = 326 - 76 - 150 = 100, so columns 3 to 5 add up to the 326 the message was measured
      // at, and all seven columns sum to 420.
      float num8 = num6 - num4 - num2;
      // Only the height beyond the 64-high icon row is added. A message 100 high gives num9 = 36
      // and num10 = 60 + 10 + 64 + 36 + 10 + 60 + 10 = 250. A message 64 high or less leaves num10
      // at 214.
      float num9 = Math.Max(0.0f, num7 - left1);
      float num10 = num5 + num1 + left1 + num9 + num1 + num3 + num1;
      BoundingRect mainBounds = new BoundingRect(Vector2.Zero, new Vector2(width1, num10));
      float[] numArray1 = new float[7]
      {
        num1,
        left1,
        num1,
        num4,
        num8,
        num2,
        num1
      };
      float[] numArray2 = new float[7]
      {
        num5,
        num1,
        left1,
        num9,
        num1,
        num3,
        num1
      };
      GridHelper gridHelper = new GridHelper(numArray1, numArray2, mainBounds);
      // Taking the arguments as column, row, column span and row span: the header fills columns 1
      // to 5 (400 wide) in the 60-high top row. The message spans rows 2 and 3, so it is 64 + num9
      // high, and both buttons sit in row 5.
      gridHelper.NameCell("header", 1, 0, 5, 1);
      gridHelper.NameCell("icon", 1, 2, 1, 1);
      gridHelper.NameCell("message", 3, 2, 3, 2);
      gridHelper.NameCell("button1", 1, 5, 3, 1);
      gridHelper.NameCell("button2", 5, 5, 1, 1);
      Border border = new Border(this.Content.Load<Texture2D>("ZoomUIBorderPhone"), new Thickness(13f, 71f, 13f, 13f));
      this.ApplyLayout((Element) border, mainBounds);
      this._dialog.Children.Add((Element) border);
      if (this._header != null)
      {
        TextFlow element = new TextFlow(this.Content);
        element.Content = XElement.Parse("<Text Font=\"Fonts\\TaptitudeZoomUI\" Color=\"White\" Scale=\"0.5\" Align=\"Center\">" + this._header + "</Text>");
        this.ApplyLayout((Element) element, gridHelper.GetNamedCell("header"));
        // Moves the header 15 down within its cell; the new Thickness also sets the right and
        // bottom margins to zero.
        element.Margin = new Thickness(element.Margin.Left, element.Margin.Top + 15f, 0.0f, 0.0f);
        this._dialog.Children.Add((Element) element);
      }
      if (this._icon.Texture != null)
      {
        Image element = new Image(this._icon);
        this.ApplyLayout((Element) element, gridHelper.GetNamedCell("icon"));
        this._dialog.Children.Add((Element) element);
      }
      if (this._message != null)
      {
        this.ApplyLayout((Element) textFlow, gridHelper.GetNamedCell("message"));
        this._dialog.Children.Add((Element) textFlow);
      }
      if (this._button1 != null)
      {
        GameButton element = new GameButton(this.Content, this.OverlayLayer, Color.White, Color.Gray);
        element.SuperText = "<Text Font=\"Fonts\\TaptitudeZoomUI\" Color=\"White\" Scale=\"0.5\" Align=\"Center\">" + this._button1 + "</Text>";
        this.ApplyLayout((Element) element, gridHelper.GetNamedCell("button1"));
        element.Pressed += (EventHandler) ((s, e) => this.InvokeButtonPress(false));
        this._dialog.Children.Add((Element) element);
      }
      if (this._button2 != null)
      {
        GameButton element = new GameButton(this.Content, this.OverlayLayer, Color.White, Color.Gray);
        element.SuperText = "<Text Font=\"Fonts\\TaptitudeZoomUI\" Color=\"White\" Scale=\"0.5\" Align=\"Center\">" + this._button2 + "</Text>";
        this.ApplyLayout((Element) element, gridHelper.GetNamedCell("button2"));
        element.Pressed += (EventHandler) ((s, e) => this.InvokeButtonPress(true));
        this._dialog.Children.Add((Element) element);
      }
      // The dialog is measured and arranged against the full screen, and each child takes the
      // position ApplyLayout put in its margin.
      this._dialog.Measure(new Vector2(480f, 800f));
      this._dialog.Arrange(new BoundingRect(new Vector2(0.0f, 0.0f), new Vector2(480f, 800f)));
      this.OverlayLayer.LayoutManager.RootElement.Children.Add(this._dialog);
    }

    internal void Hide()
    {
      // Returns early when already hidden, so a repeat call starts no animations.
      if (!this._isShowing)
        return;
      this._isShowing = false;
      // Each slide starts from the current margin, so a Hide during a Show slide continues from
      // wherever the element is. The dialog slides out in 0.5 seconds while the tab takes 1.0.
      FloatFromToAnimation animation1 = new FloatFromToAnimation(this.ClockManager);
      animation1.From = this._dialog.Margin.Left;
      animation1.To = this._hiddenOffset;
      animation1.Duration = 0.5;
      animation1.ProgressTransform = ProgressTransforms.Snake;
      // Only the left margin changes; the top, right and bottom margins are copied from the
      // current margin at each step.
      animation1.Apply = ((Action<float>) (v => this._dialog.Margin = new Thickness(v, this._dialog.Margin.Top, this._dialog.Margin.Right, this._dialog.Margin.Bottom)));
      animation1.Start();
      FloatFromToAnimation animation2 = new FloatFromToAnimation(this.ClockManager);
      animation2.From = this._showTab.Margin.Left;
      animation2.To = this._hiddenTabOffset;
      animation2.Duration = 1.0;
      animation2.ProgressTransform = ProgressTransforms.Snake;
      animation2.Apply = ((Action<float>) (v => this._showTab.Margin = new Thickness(v, this._showTab.Margin.Top, this._showTab.Margin.Right, this._showTab.Margin.Bottom)));
      animation2.Start();
    }

    internal void Show()
    {
      // Returns early when already showing; the dialog and the tab each slide in over 1.0 second.
      if (this._isShowing)
        return;
      this._isShowing = true;
      FloatFromToAnimation animation1 = new FloatFromToAnimation(this.ClockManager);
      animation1.From = this._dialog.Margin.Left;
      animation1.To = this._showingOffset;
      animation1.Duration = 1.0;
      animation1.ProgressTransform = ProgressTransforms.Snake;
      animation1.Apply = ((Action<float>) (v => this._dialog.Margin = new Thickness(v, this._dialog.Margin.Top, this._dialog.Margin.Right, this._dialog.Margin.Bottom)));
      animation1.Start();
      FloatFromToAnimation animation2 = new FloatFromToAnimation(this.ClockManager);
      animation2.From = this._showTab.Margin.Left;
      animation2.To = this._showingTabOffset;
      animation2.Duration = 1.0;
      animation2.ProgressTransform = ProgressTransforms.Snake;
      animation2.Apply = ((Action<float>) (v => this._showTab.Margin = new Thickness(v, this._showTab.Margin.Top, this._showTab.Margin.Right, this._showTab.Margin.Bottom)));
      animation2.Start();
    }

    /// <summary>
    /// Places an element absolutely: the cell's left and top go into its margin, and its size is
    /// set to the cell's size.
    /// </summary>
    private void ApplyLayout(Element e, BoundingRect r)
    {
      e.Margin = new Thickness(r.Left, r.Top, 0.0f, 0.0f);
      e.Width = r.Width;
      e.Height = r.Height;
    }

    private void InvokeButtonPress(bool isRight)
    {
      if (this.OnButtonPressed == null)
        return;
      this.OnButtonPressed(isRight);
    }
  }
}
