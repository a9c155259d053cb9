/*
 * Checks the game's storage manager through the started game shared by the "game" collection. Each
 * storage call reports through a callback, so every test keeps the result in a local and pumps the
 * game with RunUntilReal until it arrives, within a limit of 5. The tests cover a document written
 * and read back, a file write onto a path held by a directory, results sent through Serialize and
 * Deserialize, and saving the upgrade inventory after an award.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using MiveNix.Storage;
using MiveNix.Util;
using TalreRia;
using Taptitude.Storage;
using Taptitude.Upgrades;
using Xunit;

namespace Tests.Game
{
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
            // The callback receives the base result type, so the cast is needed to reach the
            // Document.
            storage.ReadDocument("Tests\\roundtrip.xml", true, r => read = (StorageReadDocumentResult)r);
            Assert.True(_game.RunUntilReal(() => read != null, 5));

            Assert.Equal("42", read.Document.Root.Attribute("Coins").Value);
        }

        [Fact]
        public void AFileWriteWhereAFolderStandsReportsItsError()
        {
            var storage = ServiceCache<IStorageManager>.Get(_game.Game);
            StorageResult made = null, written = null;
            var data = new MemoryStream();
            data.WriteByte(42);

            // The directory's creation is awaited before the write, so the write is sure to meet
            // an existing folder at that path.
            storage.CreateDirectory("Taken", r => made = r);
            Assert.True(_game.RunUntilReal(() => made != null, 5));
            storage.WriteFile("Taken", data, true, r => written = r);
            Assert.True(_game.RunUntilReal(() => written != null, 5));

            // Only the presence of an error is checked, not its kind.
            Assert.NotNull(written.Error);
        }

        [Fact]
        public void QueryFilesAndCreateDirectoryRecordsReadBackAsTheirResults()
        {
            var storage = ServiceCache<IStorageManager>.Get(_game.Game);
            StorageResult made = null, query = null;

            storage.CreateDirectory("Records", r => made = r);
            // Both requests are issued before waiting, and the wait holds until both callbacks
            // have fired.
            storage.QueryDirectory("Records", ".xml", r => query = r);
            Assert.True(_game.RunUntilReal(() => made != null && query != null, 5));

            var files = Assert.IsType<StorageQueryDirectoryResult>(ReadBack(StorageResult.StorageResultType.QueryFiles, query));
            Assert.Equal(".xml", files.ExtensionFilter);
            Assert.Equal("Records", Assert.IsType<StorageCreateDirectoryResult>(ReadBack(StorageResult.StorageResultType.CreateDirectory, made)).Path);
        }

        /// <summary>
        /// Writes the result into memory and reads it back as the given type, which the caller must
        /// match to the request that made it.
        /// </summary>
        private static StorageResult ReadBack(StorageResult.StorageResultType type, StorageResult result)
        {
            var record = new MemoryStream();
            result.Serialize(new BinaryWriter(record));
            // Without rewinding, the reader would begin at the stream's end.
            record.Seek(0, SeekOrigin.Begin);
            return StorageResult.Deserialize(type, new BinaryReader(record));
        }

        [Fact]
        public void AnUpgradeRewardNamingNoLevelStillLetsTheInventoryBeSaved()
        {
            var game = _game.Game;
            var inventory = ServiceCache<UpgradeInventoryService>.Get(game);
            var upgrade = inventory.GetUpgrade("StarPower");
            // The upgrade must start unpurchased, so the award is what changes its state.
            Assert.False(upgrade.IsUpgradePurchasedForAnyLevel);
            try
            {
                // A reward asset without a "!level" part, for an upgrade with no visible levels.
                game.ZoomUiBuilder.AwardAssets(game, new List<RedeemAsset> { new RedeemAsset { Name = "StarPower", Quantity = 1 } });
                bool written = false;
                ServiceCache<CloudStorageManager>.Get(game).GetStorageSystem(CloudStorageManager.UpgradeInventoryStorageName)
                    .FlushAsync(inventory, () => written = true);
                Assert.True(_game.RunUntilReal(() => written, 5), "the inventory was not written");
            }
            finally
            {
                // Runs even when an assertion fails, so other tests using the shared game find the
                // upgrade cleared.
                upgrade.ClearUpgradeState();
            }
        }
    }
}
