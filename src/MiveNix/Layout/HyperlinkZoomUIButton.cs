/*
 * A button that opens a URL when pressed and, while focused, animates its arrow image back and
 * forth. The URL is dispatched by scheme to the platform task manager. http and https open a web
 * page, marketplace opens store review, detail or search pages, and email opens a compose task. A
 * press runs the base Pressed behaviour first and then opens the URL unless SkipDefaultAction is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Screens;
using MiveNix.Util;

namespace MiveNix.Layout
{
    public class HyperlinkZoomUIButton : ZoomUIButton
    {
        public HyperlinkZoomUIButton(ScreenLayer layer, string text, string url, SpriteFont font)
            : base(layer, text, font)
        {
            Url = url;

            // Replaces the inherited arrow image's frame with the hyperlink arrow texture.
            _arrowImage.Frame = new Frame(layer.Screen.ScreenManager.Game.Content.Load<Texture2D>("HyperlinkArrow"));
        }

        /// <summary>
        /// Always true, so touch input is accepted even with no Pressed handler, since a press
        /// still opens the URL.
        /// </summary>
        public override bool HasAction
        {
            get
            {
                return true;
            }
        }
        protected override void OnPressed()
        {
            base.OnPressed();
            // Setting SkipDefaultAction lets Pressed handlers act without the URL being opened.
            if(!SkipDefaultAction)
                ProcessUrlAction();
        }

        public bool SkipDefaultAction
        {
            get;
            set;
        }

        public void ProcessUrlAction()
        {
            var platformServices = ServiceCache<PlatformServices>.Get(ScreenLayer.Screen.ScreenManager.Game);
            ProcessUrlAction(platformServices, ScreenLayer.Screen.ScreenManager.Game, Url);
        }

        /// <summary>
        /// Does nothing when platform services or its task manager is missing. Unknown schemes and
        /// hosts are ignored. Any exception, such as from a URL that Uri cannot parse, is
        /// swallowed.
        /// </summary>
        public static void ProcessUrlAction(PlatformServices platformServices, GameEngine game, string url)
        {
            if (platformServices != null && platformServices.TaskManager != null)
            {
                try
                {
                    var uri = new Uri(url);

                    // Scheme and host are compared in lower case, so HTTP and http act alike.
                    switch (uri.Scheme.ToLower())
                    {
                        case "http":
                        case "https":
                            {
                                platformServices.TaskManager.ShowWebBrowserTask(url);
                            }
                            break;
                        case "marketplace":
                            {
                                switch (uri.Host.ToLower())
                                {
                                    case "rate":
                                        platformServices.TaskManager.ShowMarketplaceReviewTask();
                                        break;
                                    case "detail":
                                        // The query without its leading '?' is passed as the
                                        // detail argument, or null when there is no query.
                                        platformServices.TaskManager.ShowMarketplaceDetailTask(uri.Query == "" ? null : uri.Query.Remove(0, 1));
                                        break;
                                    case "search":
                                        // The query minus its '?' becomes the search text, with
                                        // '&' separators turned into spaces; for example '?a&b'
                                        // gives 'a b'.
                                        platformServices.TaskManager.ShowMarketplaceSearchTask(uri.Query.Replace('&', ' ').Remove(0, 1));
                                        break;
                                }
                            }
                            break;
                        case "email":
                            // The recipient is the 'to' value joined with '@' to the URI host. cc
                            // and subject come from the query, and when support=true the platform
                            // support text for the game is appended to the body.
                            platformServices.TaskManager.ShowEmailComposeTask(GetQueryValue(uri, "to") + "@" + uri.Host,
                                                                                GetQueryValue(uri, "cc"),
                                                                                GetQueryValue(uri, "subject"),
                                                                                GetQueryValue(uri, "body") + 
                                                                                (GetQueryValue(uri, "support") == "true" ? platformServices.GetSupportText(game) : ""));
                            break;
                    }
                }
                catch (Exception)
                {
                    //bad uri maybe? lets eat this exception
                }
            }                                                                      
        }

        /// <summary>
        /// Finds key=value after a '?' or '&amp;' in the query and returns the unescaped value up
        /// to the next '&amp;', or an empty string when the key is absent. Example: query
        /// '?to=x&amp;cc=y%20z' with key 'cc' gives 'y z'.
        /// </summary>
        static string GetQueryValue(Uri uri, string key)
        {
            var regex = new Regex("[\\?\\&]" + key + "=([^\\&]*)");
            var match = regex.Match(uri.Query);
            if (!match.Success)
                return string.Empty;
            return Uri.UnescapeDataString(match.Groups[1].Value);
        }

        MiveNix.Animation.FloatFromToAnimation _arrowAnimation;
        public override void OnGotFocus()
        {
            base.OnGotFocus();
            // Any running animation is stopped first, so repeated focus does not stack animations.
            StopArrowAnimation();

            // Moves the arrow's right margin between 0 and 5, starting after 0.75 and taking 0.5
            // each way, reversing and repeating up to int.MaxValue times until stopped.
            _arrowAnimation = new FloatFromToAnimation(ScreenLayer.Screen.ClockManager)
            {
                From = 0,
                To = 5,
                BeginOffset = .75,
                Duration = .5,
                ProgressTransform = ProgressTransforms.Snake,
                AutoReverse = true,
                RepeatCount = int.MaxValue,
                Apply = v =>
                {
                    _arrowImage.Margin = new Thickness(0, 0, v, 0);
                }
            };
            _arrowAnimation.Start();
        }

        void StopArrowAnimation()
        {
            if (_arrowAnimation != null)
            {

                _arrowAnimation.Stop();
                _arrowAnimation = null;
                // Resets the margin so the arrow does not stay at a mid-animation offset.
                _arrowImage.Margin = new Thickness(0);
            }
        }

        public override void OnLostFocus()
        {
            base.OnLostFocus();
            StopArrowAnimation();
        }

        public string Url
        {
            get;
            set;
        }
    }
}
