using System.Collections.Generic;
using System.Xml.Linq;
using MiveNix.Storage;
using MiveNix.Util;
using TalreRia;
using Taptitude.Storage;
using Taptitude.Upgrades;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Tests in the "game" collection share one StartedGame fixture, and xUnit never runs them in
    /// parallel, so state one test leaves behind is seen by the next.
    /// </summary>
    [Collection("game")]
    public class StorageTests
    {
        private readonly StartedGame _game;

        public StorageTests(StartedGame game)
        {
            _game = game;
        }

        [Fact]
        public void AnObfuscatedDocumentComesBackFromTheHostsStore()
        {
            var storage = ServiceCache<IStorageManager>.Get(_game.Game);
            StorageResult written = null;
            StorageReadDocumentResult read = null;
            var doc = new XDocument(new XElement("Save", new XAttribute("Coins", 42)));

            storage.WriteDocument("Tests\\roundtrip.xml", true, doc, r => written = r);
            Assert.True(_game.RunUntilReal(() => written != null, 5));
            // The read starts only after the write's callback has fired, so it cannot race the
            // write.
            storage.ReadDocument("Tests\\roundtrip.xml", true, r => read = (StorageReadDocumentResult)r);
            Assert.True(_game.RunUntilReal(() => read != null, 5));

            // XML attributes read back as text, so the int 42 compares as "42".
            Assert.Equal("42", read.Document.Root.Attribute("Coins").Value);
        }

        [Fact]
        public void AnUpgradeRewardNamingNoLevelStillLetsTheInventoryBeSaved()
        {
            var game = _game.Game;
            var inventory = ServiceCache<UpgradeInventoryService>.Get(game);
            var upgrade = inventory.GetUpgrade("StarPower");
            // Precondition: StarPower starts unbought, so the award is what changes the inventory.
            Assert.False(upgrade.IsUpgradePurchasedForAnyLevel);
            try
            {
                // A reward asset without a "!level" part, for an upgrade with no visible levels.
                game.ZoomUiBuilder.AwardAssets(game, new List<RedeemAsset> { new RedeemAsset { Name = "StarPower", Quantity = 1 } });
                bool written = false;
                // The test passes only if the flush reaches its callback, that is, if the
                // level-less reward still saves.
                ServiceCache<CloudStorageManager>.Get(game).GetStorageSystem(CloudStorageManager.UpgradeInventoryStorageName)
                    .FlushAsync(inventory, () => written = true);
                Assert.True(_game.RunUntilReal(() => written, 5), "the inventory was not written");
            }
            finally
            {
                // Runs even when an assert fails, so later tests in the shared game see StarPower
                // unbought.
                upgrade.ClearUpgradeState();
            }
        }
    }
}
