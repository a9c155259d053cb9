/*
 * Builds ZoomUI content for several screens: rich-text item descriptions, a leaderboard-name
 * button, the Cloud Backup pages, and the pages for choosing and unlocking a leaderboard icon.
 * Descriptions are assembled as a "Text" XML element and wrapped in a TextFlowItem. The Cloud
 * Backup page starts its restore-point list with a single null placeholder in an
 * ObservableCollection. A GetRestorePoints callback later replaces that placeholder, and a
 * per-item factory turns each JObject into a row. The icon pages share TaptitudeGameStorage:
 * choosing or unlocking an icon writes LastLeaderboardIcon, and unlocking also records the icon as
 * unlocked.
 */
namespace Taptitude.Layout
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Xml.Linq;
    using Descriptors;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Newtonsoft.Json.Linq;
    using Screens;
    using Storage;
    using Upgrades;
    using MiveNix.Core;
    using MiveNix.Graphics;
    using MiveNix.Layout;
    using MiveNix.Screens;
    using MiveNix.Util;

    #endregion
    
    public partial class TaptitudeZoomUIBuilder
    {
        /// <summary>
        /// Shortest overload: plain white text with no "Used In" icons. A sell value of -1
        /// suppresses the sell line, because only positive values produce it.
        /// </summary>
        public TextFlowItem BuildDescription(
            ScreenLayer layer, string[] descs)
        {
            return BuildDescription(layer, descs, null, -1, Color.White);
        }

        /// <summary>
        /// Same as the full overload with the text colour fixed to white.
        /// </summary>
        public TextFlowItem BuildDescription(
            ScreenLayer layer, string[] descs, string[] lvlIcons, int sellValue)
        {
            return BuildDescription(layer, descs, lvlIcons, sellValue,
                                    Color.White);
        }

        /// <summary>
        /// Builds one "Text" element holding every description string in order, then optionally
        /// appends a sell-value line and a "Used In" icon row. The font and 0.5 scale are the same
        /// for every description; only the colour varies. A null descs array throws at
        /// descs.Length.
        /// </summary>
        public TextFlowItem BuildDescription(
            ScreenLayer layer, string[] descs, string[] lvlIcons, int sellValue,
            Color color)
        {
            var description = new XElement(
                "Text",
                new XAttribute("Scale", "0.5"),
                new XAttribute("Color", color),
                new XAttribute("Font", "Fonts\\TaptitudeZoomUI")
                );

            // Strings are separated by a blank line (two NewLine elements), with none after the
            // last one. For example, {"A","B"} yields A, NewLine, NewLine, B.
            for (var i = 0; i < descs.Length; i++)
            {
                var text = new XText(descs[i]);
                description.Add(text);

                if (i < descs.Length - 1)
                {
                    var lineBreak = new XElement("NewLine");
                    description.Add(lineBreak);

                    var secondLineBreak = new XElement("NewLine");
                    description.Add(secondLineBreak);
                }
            }

            // Only a positive sell value adds this section, so 0 and the -1 used by the shorter
            // overloads both omit it. The section is a blank line, the label, a coin image at 0.4
            // scale, then the amount formatted by LevelManager.CountConverter.
            if (sellValue > 0)
            {
                var p = new XElement("NewLine");
                description.Add(p);

                var secondLineBreak = new XElement("NewLine");
                description.Add(secondLineBreak);

                var xsn = new XText("Unit Sell Value:  ");
                description.Add(xsn);

                var sn = new XElement("Image",
                                      new XAttribute("Source",
                                                     "Icons\\coin"),
                                      new XAttribute("Scale", "0.4")
                    );
                description.Add(sn);

                var c = new XText(LevelManager.CountConverter(sellValue));
                description.Add(c);
            }

            // A null array, or one containing the exact entry "taptitude" (LINQ Contains,
            // case-sensitive), skips the whole "Used In" row. An empty array still adds the label
            // with no images after it.
            if (lvlIcons != null && !lvlIcons.Contains("taptitude"))
            {
                var p = new XElement("NewLine");
                description.Add(p);

                var secondLineBreak = new XElement("NewLine");
                description.Add(secondLineBreak);

                var countClose = new XText("Used In:  ");
                description.Add(countClose);

                // Each entry is treated as an image file name under Icons\Levels and drawn at 0.5
                // scale, in array order.
                for (var n = 0; n < lvlIcons.Length; n++)
                {
                    var linkz = new XElement(
                        "Image",
                        new XAttribute("Source", "Icons\\Levels\\" + lvlIcons[n]),
                        new XAttribute("Scale", "0.5"));
                    description.Add(linkz);
                }
            }

            // The finished markup is handed to TextFlowItem, which lays it out on the given layer.
            var itemDescription = new TextFlowItem(layer, description);
            return itemDescription;
        }

        /// <summary>
        /// Creates the leaderboard-name button with the leaderboards icon. Unlike the Cloud Backup
        /// button, its subpage is built once, right here, with onCompletedAction and popOnComplete
        /// passed through unchanged.
        /// </summary>
        public SubPageButton BuildSetLeaderboardNameButton(
            string buttonText, ScreenLayer layer,
            System.Action<KeyboardSprite> onCompletedAction,
            bool popOnComplete)
        {
            var b =
                new SubPageButton(
                    layer, buttonText, TaptitudeGame.ZoomUIFont)
                    {
                        Icon =
                            new Frame(
                            TaptitudeGame.Content.
                                Load<Texture2D>("Icons\\leaderboards"))
                    };
            var settingsButton = b;

            settingsButton.SubPage = BuildSetLeaderboardNamePage(
                layer, onCompletedAction, popOnComplete);

            return settingsButton;
        }

        /// <summary>
        /// Creates the Cloud Backup entry button. Which page it opens is decided on each press, not
        /// when the button is built.
        /// </summary>
        public SubPageButton BuildCloudBackupButton(ScreenLayer layer)
        {
            var cloudNameButton = new SubPageButton(
                layer, "Cloud Backup", TaptitudeGame.ZoomUIFont)
                                      {
                                          Icon = new Frame(
                                              TaptitudeGame.Content.
                                                  Load<Texture2D>(
                                                      "Icons\\cloud"))
                                      };

            // Sign-in state is read at press time, so signing in or out between presses changes
            // what opens next. A fresh page is built on every press. Signed-in users get the
            // backup page; everyone else gets a sign-in page with one explanatory line and a
            // callback that does nothing.
            cloudNameButton.Pressed += (s, e) =>
                                           {
                                               if (ServiceCache<
                                                   PlatformServices>.
                                                       Get(TaptitudeGame).
                                                       AuthManager.IsSignedIn)
                                               {
                                                   cloudNameButton.
                                                       SubPage =
                                                       BuildCloudBackupPage(
                                                           layer);
                                               }
                                               else
                                               {
                                                   cloudNameButton.SubPage =
                                                       BuildSignInPage(
                                                           layer, new[] {
                                                               "You must be " +
                                                               "signed in to " +
                                                               "access Cloud " +
                                                               "Backup data." },
                                                           () =>
                                                               {
                                                               });
                                               }
                                           };

            return cloudNameButton;
        }
        
        /// <summary>
        /// Builds a page with two groups. The first is an account group holding an optional Sign
        /// Out button and the cloud-storage toggle. The second is a restore-point list that is
        /// filled when the CloudStorageManager callback runs. The page is returned straight away,
        /// showing the placeholder row.
        /// </summary>
        public Page BuildCloudBackupPage(ScreenLayer layer)
        {
            var page = new Page(layer, "Cloud Backup");
            var accountGroup = new Group(layer, TaptitudeGame.ZoomUIFont);

            // The Sign Out button is added only when the auth manager reports CanSignOut;
            // otherwise the account group holds just the toggle.
            if (ServiceCache<
                PlatformServices>.Get(TaptitudeGame).AuthManager.CanSignOut)
            {
                var signOutButton = new ZoomUIButton(layer, "Sign Out", TaptitudeGame.ZoomUIFont)
                                        {
                                            Icon =
                                                new Frame(
                                                TaptitudeGame.Content.
                                                    Load<Texture2D>(
                                                        "Icons\\taptitude164x" +
                                                        "64")),
                                            IconColor =
                                                TaptitudeGame.LevelManager.
                                                GameReleaseDescriptor.
                                                AccentColor
                                        };

                // After Logout completes, the callback checks whether the page is still attached
                // to a ZoomUI. If it is, the callback clears the remembered focus item, gives the
                // ZoomUI focus and pops the page. If the page has already left the UI, the
                // callback does nothing.
                signOutButton.Pressed += (s, e) =>
                                             {
                                                 ServiceCache<
                                                     PlatformServices>.
                                                         Get(TaptitudeGame).
                                                         AuthManager.
                                                         Logout(() =>
                                                                    {
                                                                        if (page
                                                                            .
                                                                            ZoomUI
                                                                            !=
                                                                            null)
                                                                        {
                                                                            page
                                                                                .
                                                                                LastFocusItem
                                                                                =
                                                                                null;
                                                                            page
                                                                                .
                                                                                ZoomUI
                                                                                .
                                                                                HasFocus
                                                                                =
                                                                                true;
                                                                            page.
                                                                                ZoomUI
                                                                                .
                                                                                PopPage
                                                                                ();
                                                                        }
                                                                    });
                                             };

                accountGroup.AddItem(signOutButton);
            }

            // The storage service is fetched once here and captured by the toggle's handler, so
            // every press writes to this same instance.
            var storage = ServiceCache<TaptitudeGameStorage>.Get(TaptitudeGame);
            // The toggle starts out showing the currently stored CloudStorageEnabled value.
            var cloudStorageEnabledButton = new ToggleZoomUIButton(
                layer, "Enable Cloud Storage", TaptitudeGame.ZoomUIFont)
                                                {
                                                    On = storage.
                                                             CloudStorageEnabled
                                                };

            // Each press copies the toggle's On value into storage, so the stored setting follows
            // whatever state the button holds when this handler runs.
            cloudStorageEnabledButton.Pressed += (s, e) =>
                                                     {
                                                         storage.
                                                             CloudStorageEnabled
                                                             =
                                                             cloudStorageEnabledButton
                                                             .On;
                                                     };

            accountGroup.AddItem(cloudStorageEnabledButton);

            page.AddGroup(accountGroup);

            var listGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
            // This collection backs the list group; clearing it or adding to it later changes the
            // rows shown.
            var observableResults = new ObservableCollection<JObject>();

            // The null entry is the loading marker: the item factory renders it as "Checking
            // Restore Points...". It stays until the restore-point callback clears the collection.
            observableResults.Add(null);

            // Maps each collection entry to a row. Null gives the loading row. An object with an
            // "Empty" key gives "No Restore Points Found". An object with all six backup keys
            // gives a restore-point button. Anything else, including the empty JObject used for a
            // failed fetch, stays "Error Syncing".
            listGroup.SetItemSource(
                observableResults, (l, o) =>
                                       {
                                           if (o == null)
                                           {
                                               return new SuperSubpageButton(
                                                   l, "Checking Restore Points" +
                                                      "...", TaptitudeGame.
                                                                ZoomUIFont)
                                                          {HideArrow = true};
                                           }

                                           // The default row. It is returned unchanged when the
                                           // keys are missing or when anything inside the try
                                           // block throws, because the outer catch swallows the
                                           // exception.
                                           SubPageButton jClassButton = new SuperSubpageButton(
                                               l, "Error Syncing", TaptitudeGame.
                                                                       ZoomUIFont)
                                                                  {HideArrow =
                                                                       true};

                                           try
                                           {
                                               var j = o as JObject;
                                               if (j != null)
                                               {
                                                   // Only the presence of "Empty" is tested, not its
                                                   // value, so even "Empty": false shows the
                                                   // no-restore-points text.
                                                   if (j["Empty"] != null)
                                                   {
                                                       jClassButton.Text =
                                                           "No Restore Points " +
                                                           "Found";
                                                   }
                                                   else if (j["LastBackupDate"] !=
                                                            null &&
                                                            j["GameVersion"] !=
                                                            null &&
                                                            j["BlobName"] !=
                                                            null &&
                                                            j["Stars"] != null &&
                                                            j["Credits"] != null &&
                                                            j["Coins"] != null)
                                                   {
                                                       // Each of the six tokens is known to be non-null
                                                       // here. Their types are still unchecked, so every
                                                       // conversion below has its own fallback.
                                                       var lastBackupDate = j[
                                                           "LastBackupDate"];
                                                       var version = j[
                                                           "GameVersion"];
                                                       var blobName = j[
                                                           "BlobName"];
                                                       var stars = j["Stars"];
                                                       var credits = j[
                                                           "Credits"];
                                                       var coins = j["Coins"];

                                                       // "Warning" and "Blocked" are optional and default
                                                       // to false.
                                                       var warning = false;
                                                       var blocked = false;

                                                       // Both flags share one try block. If the Warning
                                                       // cast throws, Blocked is never read and stays
                                                       // false, even when it is present and true.
                                                       try
                                                       {
                                                           var warningToken = j[
                                                               "Warning"];
                                                           if (warningToken !=
                                                               null &&
                                                               (bool) warningToken)
                                                           {
                                                               warning = true;
                                                           }

                                                           var blockedToken = j[
                                                               "Blocked"];
                                                           if (blockedToken !=
                                                               null &&
                                                               (bool) blockedToken)
                                                           {
                                                               blocked = true;
                                                           }
                                                       }
                                                       catch
                                                       {
                                                       }

                                                       // Shown when LastBackupDate does not parse as a
                                                       // date.
                                                       var date =
                                                           "Unknown Date";

                                                       try
                                                       {
                                                           // DateTime.Parse uses the current culture. The
                                                           // output is month/day/year without leading zeros,
                                                           // and the "/" in the format is replaced by the
                                                           // culture's date separator.
                                                           date = string.Format(
                                                               "{0:M/d/yyyy}",
                                                               DateTime.Parse(
                                                                   (string)
                                                                   lastBackupDate));
                                                       }
                                                       catch
                                                       {
                                                       }

                                                       // Each of the three amounts falls back to 0
                                                       // independently when its token cannot be cast to
                                                       // long, so one bad field does not hide the others.
                                                       long coinsLong = 0;
                                                       try
                                                       {
                                                           coinsLong = (long)coins;
                                                       }
                                                       catch
                                                       {
                                                       }

                                                       long creditsLong = 0;
                                                       try
                                                       {
                                                           creditsLong = (long)credits;
                                                       }
                                                       catch
                                                       {
                                                       }

                                                       long starsLong = 0;
                                                       try
                                                       {
                                                           starsLong = (long)stars;
                                                       }
                                                       catch
                                                       {
                                                       }

                                                       // Swaps the default row for a store-style button
                                                       // whose text is the date and which shows the coin,
                                                       // credit and star amounts with their icons. The long
                                                       // values are narrowed to int, which wraps beyond int
                                                       // range in an unchecked context. A blocked backup
                                                       // shows the x icon instead of the cloud, and
                                                       // IgnoreCostColor is set on the button.
                                                       jClassButton =
                                                           new UpgradeStoreZoomUIButton(
                                                               l, date,
                                                               (int)
                                                               coinsLong,
                                                               true, CoinIcon,
                                                               (int)
                                                               creditsLong,
                                                               true, CreditIcon,
                                                               (int)
                                                               starsLong,
                                                               true, StarIcon,
                                                               TaptitudeGame.
                                                                   ZoomUIFont)
                                                               {
                                                                   Icon =
                                                                       new Frame(
                                                                       TaptitudeGame.Content.Load<Texture2D>(blocked ? "Icons\\x" : "Icons\\cloud")),
                                                                   IgnoreCostColor
                                                                       =
                                                                       true
                                                               };
                                                       // Makes restore-point rows 25% taller than the
                                                       // default; for example, a height of 80 becomes 100.
                                                       var restoreDocButton =
                                                           jClassButton;

                                                       restoreDocButton.Height
                                                           =
                                                           restoreDocButton.
                                                               Height *
                                                           1.25f;

                                                       // The restore page is built on each press from the
                                                       // captured blob name, version and flags.
                                                       // jClassButton is not reassigned after this point,
                                                       // so the handler sets SubPage on this same store
                                                       // button.
                                                       jClassButton.Pressed += (s, e) =>
                                                                                   {
                                                                                       jClassButton.SubPage = BuildRestoreDocPage(layer, (string)blobName, (string)version, warning, blocked);
                                                                                   };
                                                   }
                                               }
                                           }
                                           catch
                                           {
                                           }

                                           // Returns whichever row the checks above left in
                                           // jClassButton.
                                           return jClassButton;
                                       });

            page.AddGroup(listGroup);

            // The callback replaces the list's contents. It removes the loading placeholder and
            // then adds one of three things: one row per object for a non-empty array, a single
            // {"Empty": true} marker for an empty array, or a single empty JObject when the result
            // is null, which the factory shows as "Error Syncing".
            ServiceCache<CloudStorageManager>.Get(TaptitudeGame).GetRestorePoints(ja =>
                                                                          {
                                                                              observableResults.Clear();

                                                                              if (ja !=
                                                                                  null)
                                                                              {
                                                                                  if (ja.
                                                                                          Count >
                                                                                      0)
                                                                                  {
                                                                                      foreach (
                                                                                          JObject
                                                                                              j
                                                                                          in
                                                                                              ja)
                                                                                      {
                                                                                          observableResults
                                                                                              .
                                                                                              Add(
                                                                                                  j);
                                                                                      }
                                                                                  }
                                                                                  else
                                                                                  {
                                                                                      observableResults.Add(
                                                                                          new JObject(
                                                                                              new
                                                                                              JProperty(
                                                                                                  "Empty",
                                                                                                  true)));
                                                                                  }
                                                                              }
                                                                              else
                                                                              {
                                                                                  observableResults.Add(
                                                                                      new JObject());
                                                                              }
                                                                          });

            return page;
        }

        #region Pages

        /// <summary>
        /// Builds the icon chooser. Visible icons are grouped by GroupName, in the order each group
        /// name first appears in AllIcons, and each group becomes a titled page group. The trailing
        /// Select(g =&gt; g) returns the groups unchanged.
        /// </summary>
        public Page BuildIconSelectPage(
            ScreenLayer layer, System.Action onSelected)
        {
            var page = new Page(layer, "Choose Icon");
            var iconGroups = TaptitudeGame.IconManager.AllIcons.Where(
                                              i => i.IsVisible).GroupBy(
                                                  i => i.GroupName).Select(
                                                      g => g);

            foreach (var iconGroup in iconGroups)
            {
                var group = new Group(layer, TaptitudeGame.ZoomUIFont)
                                {
                                    Text = iconGroup.Key
                                };

                // This dictionary is created fresh for each group, so collapsing only merges icons
                // within one group. Icons sharing a CollapseName across different groups each keep
                // one button per group.
                var encounteredCollapsingNames =
                    new Dictionary<string, bool>();

                // Icons are sorted by Name before collapsing, so the first name alphabetically
                // represents a collapse set. For example, "Bat 1" and "Bat 2" with CollapseName
                // "Bat" yield one button, built from "Bat 1" and labelled "Bat".
                foreach (var iconDescriptor in iconGroup.OrderBy(
                    sortedItem => sortedItem.Name))
                {
                    // Icons without a CollapseName are never skipped; only the second and later
                    // members of a collapse set are.
                    if (iconDescriptor.CollapseName != null)
                    {
                        if (encounteredCollapsingNames.
                            ContainsKey(iconDescriptor.CollapseName))
                        {
                            continue;
                        }
                        else
                        {
                            encounteredCollapsingNames.Add(
                                iconDescriptor.CollapseName, true);
                        }
                    }

                    group.AddItem(
                        BuildIconSelectButton(
                            layer, iconDescriptor, onSelected));
                }

                page.AddGroup(group);
            }

            return page;
        }

        #endregion

        #region Buttons

        /// <summary>
        /// Makes one chooser button. An icon counts as available when storage reports its Value as
        /// unlocked or when Requirement.IsNonConsumable holds for its requirements. Available icons
        /// are selected directly; locked ones open an unlock page.
        /// </summary>
        private ZoomUIButton BuildIconSelectButton(
            ScreenLayer layer, IconDescriptor icon, System.Action onSelected)
        {
            var iconUnlocked = ServiceCache<
                TaptitudeGameStorage>.Get(TaptitudeGame).IsIconUnlocked(icon.Value) ||
                               Requirement.IsNonConsumable(icon.Requirements);
            // A collapsed icon is labelled and stored under its CollapseName rather than its own
            // Name.
            var name = icon.Name;
            if (icon.CollapseName != null)
            {
                name = icon.CollapseName;
            }

            var button = new SuperSubpageButton(layer, name, TaptitudeGame.ZoomUIFont);

            // The image is looked up by the display name, so a collapsed set takes the image
            // registered under its CollapseName. When that lookup yields null or a descriptor with
            // no IconPath, the button gets no icon.
            var descriptor = TaptitudeGame.IconManager[name];
            if (descriptor != null && !string.IsNullOrEmpty(descriptor.IconPath))
            {
                button.Icon =
                    new Frame(layer.Screen.Content.Load<Texture2D>(
                        descriptor.IconPath));
            }

            // Available icons show no arrow. Pressing one stores the display name as
            // LastLeaderboardIcon and then calls onSelected if one was given.
            if (iconUnlocked)
            {
                button.HideArrow = true;

                button.Pressed += (s, e) =>
                                      {
                                          ServiceCache<
                                              TaptitudeGameStorage>.Get(TaptitudeGame).
                                              LastLeaderboardIcon = name;
                                          if (onSelected != null)
                                          {
                                              onSelected();
                                          }
                                      };
            }
            else
            {
                // Multiplying white by 0.5 halves every channel, alpha included, which dims the
                // icon under the lock overlay.
                button.IconColor = Color.White * 0.5f;
                button.SetOverlayIconImage(
                    new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\lock")));

                // Locked icons build a new unlock page on each press, passing onSelected along so
                // that unlocking behaves like a selection.
                button.Pressed += (s, e) =>
                                      {
                                          button.SubPage = BuildIconUnlockPage(layer,
                                              icon, onSelected);
                                      };
            }

            return button;
        }

        /// <summary>
        /// Builds the unlock page. It contains a header group with the icon image and description,
        /// a Requirements group with one row per requirement, a group holding the unlock button,
        /// and finally the total-money group.
        /// </summary>
        public Page BuildIconUnlockPage(
            ScreenLayer layer, IconDescriptor icon, System.Action onUnlocked)
        {
            var page = new Page(layer, "Unlock Icon");
            var viewIconGroup = new Group(layer, TaptitudeGame.ZoomUIFont)
                                    {Text = icon.Name};

            page.AddGroup(viewIconGroup);
            // The markup is assembled by string concatenation and then parsed. IconPath must be
            // valid inside an XML attribute, and Description must be valid XML content, or
            // XElement.Parse throws.
            viewIconGroup.AddItem(
                new TextFlowItem(
                    layer,
                    XElement.Parse(
                        "<Text Font=\"Fonts\\TaptitudeZoomUI\" Scale=\"0.5\">" +
                        "<Image Source=\"" + icon.IconPath + "\"/>" +
                        icon.Description + "</Text>")));

            var group = new Group(layer, TaptitudeGame.ZoomUIFont)
                            {Text = "Requirements"};
            page.AddGroup(@group);

            // Created before the requirement loop but only configured and added after it, so it
            // appears below the requirement rows.
            var unlockButton = new ZoomUIButton(
                layer, "Unlock Icon", TaptitudeGame.ZoomUIFont);

            foreach (var requirement in icon.Requirements)
            {
                // r is the copy the handler below captures, so each row's handler opens its own
                // requirement's unlock page.
                var r = requirement;
                var requirementIconName = r.Icon;

                // The requirement's unlock page is built on each press, as the icon's own is.
                EventHandler unlockIsNotMetHandler = (s, e) =>
                    ((SuperSubpageButton)s).SubPage = r.UnlockPage(layer, null);

                // A requirement with no IsMet check counts as met.
                var met = true;
                if (r.IsMet != null)
                {
                    met = r.IsMet();
                }

                var button = new SuperSubpageButton(
                    layer, requirement.Name, TaptitudeGame.ZoomUIFont);

                // Only a requirement that is unmet and has an UnlockPage gets the arrow and the
                // press handler; every other row is display-only.
                if (met || requirement.UnlockPage == null)
                {
                    button.HideArrow = true;
                }
                else
                {
                    button.Pressed += unlockIsNotMetHandler;
                }

                if (!string.IsNullOrEmpty(requirementIconName))
                {
                    button.Icon =
                        new Frame(
                        layer.Screen.Content.Load<Texture2D>(
                            requirementIconName));
                }

                // Met requirements are listed in green and unmet ones in red.
                if (met)
                {
                    button.TextColor = Color.Green;
                }
                else
                {
                    button.TextColor = Color.Red;
                }

                group.AddItem(button);
            }

            var purchaseOptionsGroup = new Group(
                layer, TaptitudeGame.ZoomUIFont);
            page.AddGroup(purchaseOptionsGroup);

            // The unlock button's colour, icon and press behaviour are decided once, here, from
            // the requirement states at build time.
            UpdateIconUnlockButton(icon, unlockButton,
                                   onUnlocked);

            purchaseOptionsGroup.AddItem(unlockButton);

            // The money totals go at the bottom of the page.
            page.AddGroup(BuildTotalMoneyzGroup(layer));

            return page;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Configures the unlock button from Requirement.AllRequirementsMet. When every requirement
        /// is met, the button is white with a check icon and a press handler. Otherwise it is gray
        /// with a lock icon and no handler is added. Each call with all requirements met adds
        /// another handler to the same button.
        /// </summary>
        void UpdateIconUnlockButton(
            IconDescriptor icon, ZoomUIButton unlockButton,
            System.Action onUnlocked)
        {
            // Uses the same display-name rule as the chooser button, so the stored
            // LastLeaderboardIcon matches what BuildIconSelectButton would store.
            var name = icon.Name;
            if (icon.CollapseName != null)
            {
                name = icon.CollapseName;
            }

            var allMet = Requirement.AllRequirementsMet(icon.Requirements);

            if (allMet)
            {
                unlockButton.TextColor = Color.White;
                unlockButton.Icon =
                    new Frame(
                    unlockButton.ScreenLayer.Screen.Content.Load<Texture2D>(
                        "Icons\\check"));

                unlockButton.Pressed += (s, e) =>
                                            {
                                                // On press, every requirement that has a Consume
                                                // action is consumed, in list order, before the icon
                                                // is marked unlocked; requirements without one are
                                                // skipped.
                                                foreach (var requirement in icon.Requirements)
                                                {
                                                    if (requirement.Consume != null)
                                                    {
                                                        requirement.Consume();
                                                    }
                                                }

                                                // The unlock is recorded under icon.Value, while
                                                // LastLeaderboardIcon is set from the display name.
                                                // These two keys differ for collapsed icons.
                                                ServiceCache<
                                                    TaptitudeGameStorage>.Get(TaptitudeGame).
                                                    SetIconUnlocked(icon.Value);

                                                ServiceCache<
                                                    TaptitudeGameStorage>.Get(TaptitudeGame).
                                                    LastLeaderboardIcon = name;

                                                // Runs after storage has been updated, so the
                                                // callback sees the icon as unlocked and selected.
                                                if (onUnlocked != null)
                                                {
                                                    onUnlocked();
                                                }
                                            };
            }
            else
            {
                // The gray text and lock icon show that the button cannot be used yet; without a
                // handler, pressing it does nothing here.
                unlockButton.TextColor = Color.Gray;
                unlockButton.Icon =
                    new Frame(
                    unlockButton.ScreenLayer.Screen.Content.Load<Texture2D>(
                        "Icons\\lock"));
            }
        }

        #endregion
    }
}
