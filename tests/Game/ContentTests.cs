using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using MiveNix.Screens;
using Xunit;

namespace Tests.Game
{
    [Collection("game")]
    public class ContentTests
    {
        private readonly StartedGame _game;
        public ContentTests(StartedGame game) { _game = game; }

        /// <summary>
        /// Every level opened from the main menu, run and drawn a little, and left for the menu again:
        /// no content load fails on the way, neither one the game lets through nor one it catches.
        /// The failures are seen as they are thrown, so the game's own handling is left as it is.
        /// No screen creates the shader effects (not shipped), so no failure is expected.
        /// </summary>
        [Fact]
        public void EveryLevelAndTheMenuLoadTheirContent()
        {
            var failures = new List<string>();
            string where = "main menu";
            EventHandler<FirstChanceExceptionEventArgs> seen = (sender, e) =>
            {
                var ex = e.Exception;
                var asset = Regex.Match(ex.Message, @"(?:^|/)Content/([^']+?)(?:\.\w+)?(?:'|$)|^Could not load (.+?) asset");
                string what = !(ex is FileNotFoundException || ex is DirectoryNotFoundException || ex is ContentLoadException) ? null
                    : asset.Success ? (asset.Groups[1].Value + asset.Groups[2].Value).Replace('\\', '/')
                    : ex is ContentLoadException && !(ex.InnerException is IOException) ? ex.Message : null;
                lock (failures)
                    if (what != null && !failures.Contains(where + ": " + what))
                        failures.Add(where + ": " + what);
            };
            AppDomain.CurrentDomain.FirstChanceException += seen;
            try
            {
                _game.EnsureMainMenu();
                foreach (var level in _game.Game.LevelManager.AllLevels.ToArray())
                {
                    where = level.ID;
                    try
                    {
                        _game.OpenLevel(level.ID);
                        _game.Tap(new Vector2(240, 400));
                        _game.Run(1);
                    }
                    catch (Exception ex)
                    {
                        lock (failures)
                            failures.Add(level.ID + ": " + ex.GetType().Name + " " + ex.Message);
                    }
                    where = "main menu";
                    _game.Current.RequestExit(new ExitRequestEventArgs(ExitRequestType.MainMenu));
                    _game.RunUntil(() => _game.Button("Facebook Login") != null, 10);
                    _game.EnsureMainMenu();
                }
            }
            finally
            {
                AppDomain.CurrentDomain.FirstChanceException -= seen;
            }
            Assert.True(failures.Count == 0, "content that failed to load:\n" + string.Join("\n", failures));
        }
    }
}
