/*
 * Builds a fixed in-memory catalogue of icon descriptors and works out which one is the player's
 * current leaderboard icon. Initialize must run once before any lookup, because both indexers and
 * AllIcons only scan the list it fills. A second call would append every entry again, and with a
 * debugger attached the duplicate check would then throw. GetCurrentLeaderboardIconFrame reads the
 * last stored icon name from the game's storage service and resolves it through the string
 * indexer. That indexer turns the shared star-progress name into one star tier based on the
 * player's stars. The resolved icon's texture is then loaded through the content manager.
 */
using System;
using System.Collections.Generic;
using MiveNix.Graphics;
using MiveNix.Core;
using MiveNix.Util;
using Taptitude.Upgrades;

namespace Taptitude.Descriptors
{
    /// <summary>
    /// Owns the descriptor list and answers lookups by name or by numeric value; it holds no
    /// selection state itself, since the chosen icon name lives in game storage.
    /// </summary>
    public class IconManager
    {
        /// <summary>
        /// Supplies the star counts read by the string indexer, keys the storage service lookup,
        /// and is handed to every credit requirement built in Initialize, so it must be set before
        /// Initialize runs.
        /// </summary>
        private TaptitudeGame _game;
        /// <summary>
        /// List order matters: both indexers return the first match, so an earlier entry shadows
        /// any later one with the same Name or Value.
        /// </summary>
        private List<IconDescriptor> _iconDescriptors = new List<IconDescriptor>();

        /// <summary>
        /// Only stores the game; the descriptor list stays empty until Initialize is called, so
        /// lookups made before then return null.
        /// </summary>
        public IconManager(TaptitudeGame game)
        {
            _game = game;
        }

        /// <summary>
        /// Adds all descriptors in a fixed order, then, under a debugger only, checks that values
        /// are unique and that hash-based values stay out of the reserved low range.
        /// </summary>
        public void Initialize()
        {
            // These four entries set IsVisible to false and give no group or requirements; their
            // values 1 to 4 sit in the hardcoded range below 1000 that the debug check keeps free
            // of hash-based values.
            _iconDescriptors.Add(new IconDescriptor("CreatorRowanIcon") { Value = 1, IconPath = "Icons\\rowanicon", IsVisible = false });
            _iconDescriptors.Add(new IconDescriptor("CreatorMilesIcon") { Value = 2, IconPath = "Icons\\milesicon", IsVisible = false });
            _iconDescriptors.Add(new IconDescriptor("CreatorJonasIcon") { Value = 3, IconPath = "Icons\\jonasicon", IsVisible = false });
            _iconDescriptors.Add(new IconDescriptor("CreatorPerryIcon") { Value = 4, IconPath = "Icons\\perryicon", IsVisible = false });

            // The four star tiers share one CollapseName and group, and they use values 5 to 8. A
            // stored name of "Star Progress Icon" is resolved by the string indexer to exactly one
            // of these Names, based on the player's current stars.
            _iconDescriptors.Add(new IconDescriptor("StarStatusBronze") { CollapseName = "Star Progress Icon", Value = 5, IconPath = "Icons\\star_bronze", GroupName = "Star Progress" });
            _iconDescriptors.Add(new IconDescriptor("StarStatusSilver") { CollapseName = "Star Progress Icon", Value = 6, IconPath = "Icons\\star_silver", GroupName = "Star Progress" });
            _iconDescriptors.Add(new IconDescriptor("StarStatusGold") { CollapseName = "Star Progress Icon", Value = 7, IconPath = "Icons\\star", GroupName = "Star Progress" });
            _iconDescriptors.Add(new IconDescriptor("StarStatusFiveStar") { CollapseName = "Star Progress Icon", Value = 8, IconPath = "Icons\\rate", GroupName = "Star Progress" });

            // Each flag entry follows the same pattern: consecutive values from 100 upward, an
            // asset path under Icons\Flags, the Flags group, and one requirement built with 10 and
            // the descriptor's own name. When adding a flag, pass the same string to the
            // descriptor and to the requirement.
            _iconDescriptors.Add(new IconDescriptor("Brazil Flag")
            {
                Description = "Sets the leaderboard icon to be the flag of Brazil. Support your favorite country and show off in the leaderboards!",
                Value = 100,
                IconPath = "Icons\\Flags\\brazil",
                GroupName = "Flags",
                Requirements = new List<Requirement>() 
                { 
                    Requirement.BuildCreditRequirement(10, "Brazil Flag",_game),  
                }
            });
            _iconDescriptors.Add(new IconDescriptor("Canada Flag")
            {
                Description = "Sets the leaderboard icon to be the flag of Canada. Support your favorite country and show off in the leaderboards!",
                Value = 101,
                IconPath = "Icons\\Flags\\canada",
                GroupName = "Flags",
                Requirements = new List<Requirement>() 
                { 
                    Requirement.BuildCreditRequirement(10, "Canada Flag",_game),  
                }
            });
            _iconDescriptors.Add(new IconDescriptor("China Flag")
            {
                Description = "Sets the leaderboard icon to be the flag of China. Support your favorite country and show off in the leaderboards!",
                Value = 102,
                IconPath = "Icons\\Flags\\china",
                GroupName = "Flags",
                Requirements = new List<Requirement>() 
                { 
                    Requirement.BuildCreditRequirement(10, "China Flag",_game),  
                }
            });
            _iconDescriptors.Add(new IconDescriptor("France Flag")
            {
                Description = "Sets the leaderboard icon to be the flag of France. Support your favorite country and show off in the leaderboards!",
                Value = 103,
                IconPath = "Icons\\Flags\\france",
                GroupName = "Flags",
                Requirements = new List<Requirement>() 
                { 
                    Requirement.BuildCreditRequirement(10, "France Flag",_game),  
                }
            });
            _iconDescriptors.Add(new IconDescriptor("Germany Flag")
            {
                Description = "Sets the leaderboard icon to be the flag of Germany. Support your favorite country and show off in the leaderboards!",
                Value = 104,
                IconPath = "Icons\\Flags\\germany",
                GroupName = "Flags",
                Requirements = new List<Requirement>() 
                { 
                    Requirement.BuildCreditRequirement(10, "Germany Flag",_game),  
                }
            });
            _iconDescriptors.Add(new IconDescriptor("Hong Kong Flag")
            {
                Description = "Sets the leaderboard icon to be the flag of Hong Kong. Support your favorite country and show off in the leaderboards!",
                Value = 105,
                IconPath = "Icons\\Flags\\hongkong",
                GroupName = "Flags",
                Requirements = new List<Requirement>() 
                { 
                    Requirement.BuildCreditRequirement(10, "Hong Kong Flag",_game),  
                }
            });
            _iconDescriptors.Add(new IconDescriptor("India Flag")
            {
                Description = "Sets the leaderboard icon to be the flag of India. Support your favorite country and show off in the leaderboards!",
                Value = 106,
                IconPath = "Icons\\Flags\\india",
                GroupName = "Flags",
                Requirements = new List<Requirement>() 
                { 
                    Requirement.BuildCreditRequirement(10, "India Flag",_game),  
                }
            });
            _iconDescriptors.Add(new IconDescriptor("Italy Flag")
            {
                Description = "Sets the leaderboard icon to be the flag of Italy. Support your favorite country and show off in the leaderboards!",
                Value = 107,
                IconPath = "Icons\\Flags\\italy",
                GroupName = "Flags",
                Requirements = new List<Requirement>() 
                { 
                    Requirement.BuildCreditRequirement(10, "Italy Flag",_game),  
                }
            });
            _iconDescriptors.Add(new IconDescriptor("Japan Flag")
            {
                Description = "Sets the leaderboard icon to be the flag of Japan. Support your favorite country and show off in the leaderboards!",
                Value = 108,
                IconPath = "Icons\\Flags\\japan",
                GroupName = "Flags",
                Requirements = new List<Requirement>() 
                { 
                    Requirement.BuildCreditRequirement(10, "Japan Flag",_game),  
                }
            });
            _iconDescriptors.Add(new IconDescriptor("Mexico Flag")
            {
                Description = "Sets the leaderboard icon to be the flag of Mexico. Support your favorite country and show off in the leaderboards!",
                Value = 109,
                IconPath = "Icons\\Flags\\mexico",
                GroupName = "Flags",
                Requirements = new List<Requirement>() 
                { 
                    Requirement.BuildCreditRequirement(10, "Mexico Flag",_game),  
                }
            });
            _iconDescriptors.Add(new IconDescriptor("Russia Flag")
            {
                Description = "Sets the leaderboard icon to be the flag of Russia. Support your favorite country and show off in the leaderboards!",
                Value = 110,
                IconPath = "Icons\\Flags\\russia",
                GroupName = "Flags",
                Requirements = new List<Requirement>() 
                { 
                    Requirement.BuildCreditRequirement(10, "Russia Flag",_game),  
                }
            });
            _iconDescriptors.Add(new IconDescriptor("Spain Flag")
            {
                Description = "Sets the leaderboard icon to be the flag of Spain. Support your favorite country and show off in the leaderboards!",
                Value = 111,
                IconPath = "Icons\\Flags\\spain",
                GroupName = "Flags",
                Requirements = new List<Requirement>() 
                { 
                    Requirement.BuildCreditRequirement(10, "Spain Flag",_game),  
                }
            });
            _iconDescriptors.Add(new IconDescriptor("Sweden Flag")
            {
                Description = "Sets the leaderboard icon to be the flag of Sweden. Support your favorite country and show off in the leaderboards!",
                Value = 112,
                IconPath = "Icons\\Flags\\sweden",
                GroupName = "Flags",
                Requirements = new List<Requirement>() 
                { 
                    Requirement.BuildCreditRequirement(10, "Sweden Flag",_game),  
                }
            });
            _iconDescriptors.Add(new IconDescriptor("United Kingdom Flag")
            {
                Description = "Sets the leaderboard icon to be the flag of United Kingdom. Support your favorite country and show off in the leaderboards!",
                Value = 113,
                IconPath = "Icons\\Flags\\uk",
                GroupName = "Flags",
                Requirements = new List<Requirement>() 
                { 
                    Requirement.BuildCreditRequirement(10, "United Kingdom Flag",_game),  
                }
            });
            _iconDescriptors.Add(new IconDescriptor("United States Flag")
            {
                Description = "Sets the leaderboard icon to be the flag of United States. Support your favorite country and show off in the leaderboards!",
                Value = 114,
                IconPath = "Icons\\Flags\\usa",
                GroupName = "Flags",
                Requirements = new List<Requirement>() 
                { 
                    Requirement.BuildCreditRequirement(10, "United States Flag",_game),  
                }
            });
            _iconDescriptors.Add(new IconDescriptor("Australia Flag")
            {
                Description = "Sets the leaderboard icon to be the flag of Australia. Support your favorite country and show off in the leaderboards!",
                Value = 115,
                IconPath = "Icons\\Flags\\australia",
                GroupName = "Flags",
                Requirements = new List<Requirement>() 
                { 
                    Requirement.BuildCreditRequirement(10, "Australia Flag",_game),  
                }
            });
            _iconDescriptors.Add(new IconDescriptor("Greece Flag")
            {
                Description = "Sets the leaderboard icon to be the flag of Greece. Support your favorite country and show off in the leaderboards!",
                Value = 116,
                IconPath = "Icons\\Flags\\greece",
                GroupName = "Flags",
                Requirements = new List<Requirement>() 
                { 
                    Requirement.BuildCreditRequirement(10, "Greece Flag",_game),  
                }
            });
            _iconDescriptors.Add(new IconDescriptor("Ireland Flag")
            {
                Description = "Sets the leaderboard icon to be the flag of Ireland. Support your favorite country and show off in the leaderboards!",
                Value = 117,
                IconPath = "Icons\\Flags\\ireland",
                GroupName = "Flags",
                Requirements = new List<Requirement>() 
                { 
                    Requirement.BuildCreditRequirement(10, "Ireland Flag",_game),  
                }
            });
            _iconDescriptors.Add(new IconDescriptor("North Korea Flag")
            {
                Description = "Sets the leaderboard icon to be the flag of North Korea. Support your favorite country and show off in the leaderboards!",
                Value = 118,
                IconPath = "Icons\\Flags\\northkorea",
                GroupName = "Flags",
                Requirements = new List<Requirement>() 
                { 
                    Requirement.BuildCreditRequirement(10, "North Korea Flag",_game),  
                }
            });
            _iconDescriptors.Add(new IconDescriptor("South Korea Flag")
            {
                Description = "Sets the leaderboard icon to be the flag of South Korea. Support your favorite country and show off in the leaderboards!",
                Value = 119,
                IconPath = "Icons\\Flags\\southkorea",
                GroupName = "Flags",
                Requirements = new List<Requirement>() 
                { 
                    Requirement.BuildCreditRequirement(10, "South Korea Flag",_game),  
                }
            });
            // The last flag uses 120; a new hardcoded entry needs an unused value below 1000, such
            // as 121, or the debug check will throw.
            _iconDescriptors.Add(new IconDescriptor("Switzerland Flag")
            {
                Description = "Sets the leaderboard icon to be the flag of Switzerland. Support your favorite country and show off in the leaderboards!",
                Value = 120,
                IconPath = "Icons\\Flags\\switzerland",
                GroupName = "Flags",
                Requirements = new List<Requirement>() 
                { 
                    Requirement.BuildCreditRequirement(10, "Switzerland Flag",_game),  
                }
            });

            #region DEBUG ONLY - Check to make sure icon descriptors don't have duplicate values
            // The validation runs only when a debugger is attached, so release runs never pay for
            // it and never throw here.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // Used as a set of values already seen; the bool payload is never read.
                var check = new Dictionary<int, bool>();

                foreach (var item in _iconDescriptors)
                {
                    // A repeated Value makes the int indexer ambiguous, because it would return
                    // only the first descriptor with that value.
                    if (check.ContainsKey(item.Value))
                    {
                        throw new InvalidOperationException("Duplicate icon values");
                    }
                    else if (item.IsHashValue && item.Value < 1000) //we hardcoded a few, so leave room for future hardcodes
                    {
                        // Descriptors flagged IsHashValue must have a Value of at least 1000,
                        // which leaves 0 to 999 for hardcoded entries like the 1 to 120 above.
                        throw new InvalidOperationException("Hash value is too low, need to keep room for hardcoded icons");
                    }

                    // A value is recorded only after both checks pass for its descriptor, so the
                    // second occurrence of a value is the one that triggers the duplicate
                    // exception.
                    check.Add(item.Value, true);
                }
            }
            #endregion

        }

        /// <summary>
        /// Returns default(Frame) when no icon resolves or its IconPath is null or empty; otherwise
        /// it wraps a texture loaded from the descriptor's IconPath. ContentManager.Load caches
        /// assets by name, so repeated calls reuse the same texture.
        /// </summary>
        public Frame GetCurrentLeaderboardIconFrame(Microsoft.Xna.Framework.Content.ContentManager cm)
        {
            Frame returnValue = default(Frame);

            var iconDescriptor = GetCurrentLeaderboardIcon();

            // The guard covers a stored name that matches no descriptor, and the below-bronze star
            // case, where the indexer returns null.
            string iconPath = iconDescriptor == null ? null : iconDescriptor.IconPath;

            if (!String.IsNullOrEmpty(iconPath))
            {
                returnValue = new Frame(cm.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(iconPath));
            }

            return returnValue;
        }
        /// <summary>
        /// Resolves through the string indexer rather than by value, so a stored star-progress name
        /// follows the player's star count instead of a fixed tier.
        /// </summary>
        public IconDescriptor GetCurrentLeaderboardIcon()
        {
            // The stored value may be a descriptor Name or the shared star-progress name. A null
            // value matches no switch case and no descriptor in the scan, so the method returns
            // null.
            string lastIconName = MiveNix.Util.ServiceCache<TaptitudeGameStorage>.Get(_game).LastLeaderboardIcon;

            return this[lastIconName];
        }

        /// <summary>
        /// Resolves a Name to a descriptor. The special star-progress name is first rewritten to a
        /// concrete tier Name, and any other string is matched as given.
        /// </summary>
        public IconDescriptor this[string collapseName]
        {
            get
            {
                IconDescriptor returnValue = null;

                switch (collapseName)
                {
                    case "Star Progress Icon":
                        // Both counts are read fresh on each lookup, so the returned tier changes
                        // as stars are earned, with no cached state to invalidate.
                        var totalStars = _game.CurrentStars;
                        var totalPossibleStars = _game.TotalStars;

                        // With TotalStars 0, any non-negative star count reaches this branch and
                        // gets the five-star tier. If no threshold is met, collapseName stays
                        // unchanged; no descriptor has that Name, so the lookup returns null.
                        if (totalStars >= totalPossibleStars)
                        {
                            collapseName = "StarStatusFiveStar";
                        }
                        else if (totalStars >= totalPossibleStars * 3 / 4)
                        {
                            // Integer arithmetic with the multiply first: with 40 total stars the
                            // thresholds are 30, 20 and 10, so 25 stars gives silver. With 10
                            // total they are 7, 5 and 2, since 10 * 3 / 4 is 7, not 0.
                            collapseName = "StarStatusGold";
                        }
                        else if (totalStars >= totalPossibleStars * 2 / 4)
                        {
                            collapseName = "StarStatusSilver";
                        }
                        else if (totalStars >= totalPossibleStars / 4)
                        {
                            collapseName = "StarStatusBronze";
                        }
                        break;
                }

                // A linear scan by exact, case-sensitive Name; at about 30 entries this is cheap,
                // and the first match wins.
                for (int i = 0; i < _iconDescriptors.Count; i++)
                {                    
                    if (_iconDescriptors[i].Name == collapseName)
                    {
                        returnValue = _iconDescriptors[i];
                        break;
                    }
                }
                return returnValue;
            }
        }

        /// <summary>
        /// A lookup by numeric Value that returns null when nothing matches. Uniqueness of values
        /// is checked only in debugger runs, so in other runs a duplicate would silently resolve to
        /// the earlier entry.
        /// </summary>
        public IconDescriptor this[int value]
        {
            get
            {
                IconDescriptor returnValue = null;
                for (int i = 0; i < _iconDescriptors.Count; i++)
                {
                    if (_iconDescriptors[i].Value == value)
                    {
                        returnValue = _iconDescriptors[i];
                        break;
                    }
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Exposes the backing list itself, not a copy, so callers that add or remove entries
        /// change what both indexers see.
        /// </summary>
        public List<IconDescriptor> AllIcons
        {
            get { return _iconDescriptors; }
        }
    }
}
