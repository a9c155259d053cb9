/*
 * Tracks a fixed row of seven crafting slots and keeps their state in cloud storage. The
 * constructor builds the slots before loading, because Load writes into existing slots by index,
 * and it reloads whenever the storage changes. TryCraft, BoostCraft, Catalyze and UpdateProgress
 * change slot fields and mark storage dirty. TryCraft, BoostCraft and UnlockSlot also start a
 * flush at once. IsLoaded gates FlushStorage so nothing is written between the start of a load and
 * its completion callback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using MiveNix.Core;
using System.Collections;
using MiveNix.Util;
using MiveNix.Audio;
using System.Xml.Serialization;
using Taptitude.ProgressTracker;
using Taptitude.Storage;

namespace Taptitude.Crafting
{
    public class WorkBench : IDataContext, IProgressTrackerListener
    {
        /// <summary>
        /// Registers as a progress listener, creates the slots, then starts an asynchronous load.
        /// The StorageChanged handler repeats that load, so loaded values overwrite slot fields
        /// already in memory.
        /// </summary>
        public WorkBench(TaptitudeGame game)
        {
            TaptitudeGame = game;
            ProgressTrackerService pts = ServiceCache<ProgressTrackerService>.Get(TaptitudeGame);
            pts.AddProgressListener(this);

            InitSlots();

            _workBenchStorage = ServiceCache<CloudStorageManager>.Get(TaptitudeGame).GetStorageSystem(CloudStorageManager.WorkBenchStorageName);
            TryLoad();

            ServiceCache<CloudStorageManager>.Get(TaptitudeGame).StorageChanged += (s, e) =>
            {
                TryLoad();
            };
        }

        public bool IsLoaded { get; private set; }

        /// <summary>
        /// Clears IsLoaded until the load callback runs. The callback then unlocks every zero-cost
        /// slot, which by InitSlots are indexes 0 and 1, so those two end up unlocked even if
        /// stored data said otherwise.
        /// </summary>
        private void TryLoad()
        {
            IsLoaded = false;
            _workBenchStorage.LoadAsync(this, () =>
            {
                IsLoaded = true;
                for (int i = 0; i < CraftSlots.Count; i++)
                {
                    CraftSlot slot = CraftSlots[i];
                    if (slot.Cost == 0)
                    {
                        UnlockSlot(i);
                    }
                }
            });
        }

        public void FlushStorage()
        {
            if (IsLoaded)
            {
                _workBenchStorage.FlushAsync(this);
            }
        }

        /// <summary>
        /// Replaces the whole slot list, so any progress held in memory is lost. Only indexes 2 to
        /// 6 get a price; for example, index 4 costs 1000000, while indexes 0 and 1 stay at 0.
        /// </summary>
        public void InitSlots()
        {
            CraftSlots = new List<CraftSlot>();
            int maxSlots = 7;
            for (int i = 0; i < maxSlots; i++)
            {
                int cost = 0;
                if (i == 2) { cost = 50000; }
                else if (i == 3) { cost = 250000; }
                else if (i == 4) { cost = 1000000; }
                else if (i == 5) { cost = 5000000; }
                else if (i == 6) { cost = 25000000; }

                CraftSlot slot = new CraftSlot(i, TaptitudeGame) { Cost = cost };
                CraftSlots.Add(slot);
            }
        }

        /// <summary>
        /// Writes one CraftSlot element per slot. RecipeID is omitted when null, and
        /// HasNotifiedFinish and DoPipeline are written only when true. BoostMultiplier goes
        /// through XAttribute's XML formatting, which is culture-independent and matches the
        /// invariant parse in Load.
        /// </summary>
        public void Save(System.Xml.Linq.XElement root)
        {
            for (int i = 0; i < CraftSlots.Count; i++)
            {
                CraftSlot slot = CraftSlots[i];
                XElement xSlot = new XElement("CraftSlot",
                    new XAttribute("Index", slot.Index),
                    new XAttribute("Unlocked", slot.Unlocked),
                    new XAttribute("CraftPoints", slot.CraftPoints),
                    new XAttribute("Quantity", slot.Quantity));

                if (slot.RecipeID != null)
                {
                    xSlot.SetAttributeValue("RecipeID", slot.RecipeID);
                }

                if (slot.HasNotifiedFinished) { xSlot.SetAttributeValue("HasNotifiedFinish", true); }
                if (slot.DoPipeline) { xSlot.SetAttributeValue("DoPipeline", true); }
                xSlot.SetAttributeValue("BoostMultiplier", slot.BoostMultiplier);
                

                root.Add(xSlot);
            }
        }

        /// <summary>
        /// Index, Unlocked, CraftPoints and Quantity must be present, because a missing one makes
        /// Attribute return null and reading Value throws. Elements whose Index is not below the
        /// slot count are skipped. An absent optional attribute leaves that field unchanged rather
        /// than resetting it.
        /// </summary>
        public void Load(System.Xml.Linq.XElement root)
        {
            IEnumerable<XElement> xSlots = root.Elements("CraftSlot");
            foreach (XElement xSlot in xSlots)
            {
                int idx = int.Parse(xSlot.Attribute("Index").Value);
                if (CraftSlots.Count > idx)
                {
                    CraftSlot slot = CraftSlots[idx];
                    slot.Unlocked = bool.Parse(xSlot.Attribute("Unlocked").Value);
                    slot.CraftPoints = int.Parse(xSlot.Attribute("CraftPoints").Value);
                    slot.Quantity = int.Parse(xSlot.Attribute("Quantity").Value);

                    XAttribute xRecipeID = xSlot.Attribute("RecipeID");
                    if (xRecipeID != null) { slot.RecipeID = xRecipeID.Value; }

                    XAttribute xFinishNotified = xSlot.Attribute("HasNotifiedFinish");
                    if (xFinishNotified != null) { slot.HasNotifiedFinished = bool.Parse(xFinishNotified.Value); }

                    XAttribute xDoPipeline = xSlot.Attribute("DoPipeline");
                    if (xDoPipeline != null) { slot.DoPipeline = bool.Parse(xDoPipeline.Value); }

                    XAttribute xBoostMultiplier = xSlot.Attribute("BoostMultiplier");
                    if (xBoostMultiplier != null) { slot.BoostMultiplier = float.Parse(xBoostMultiplier.Value, CultureInfo.InvariantCulture); }
                }
            }
        }

        /// <summary>
        /// Flushes only when the slot was locked before, so repeated unlocks cause no extra writes.
        /// An index at or past the slot count is ignored.
        /// </summary>
        public void UnlockSlot(int idx)
        {
            if (CraftSlots.Count > idx)
            {
                CraftSlot slot = CraftSlots[idx];
                bool stateChanged = !slot.Unlocked;
                slot.Unlocked = true;

                if (stateChanged)
                {
                    _workBenchStorage.IsDirty = true;
                    _workBenchStorage.FlushAsync(this);
                }
            }
        }

        private Storage.StorageSystem _workBenchStorage;

        public List<CraftSlot> CraftSlots { get; private set; }
        public TaptitudeGame TaptitudeGame { get; private set; }

        /// <summary>
        /// Does nothing on a locked slot unless ForceRecipeUnlock is set. Quantity stores output
        /// items, not crafts; for example, 3 crafts of a recipe with OutputQuantity 2 store 6.
        /// Progress and the finish notice restart from zero.
        /// </summary>
        public void TryCraft(CraftSlot slot, Recipe recipe, int quantity, bool doPipeline)
        {
            if (slot.Unlocked || TaptitudeGame.ForceRecipeUnlock)
            {
                slot.RecipeID = recipe.ID;
                slot.Quantity = quantity * recipe.OutputQuantity;
                slot.CraftPoints = 0;
                slot.DoPipeline = doPipeline;
                slot.HasNotifiedFinished = false;

                _workBenchStorage.IsDirty = true;
                _workBenchStorage.FlushAsync(this);
            }
        }

        /// <summary>
        /// Affects only later gains in Catalyze and UpdateProgress; points already earned are not
        /// rescaled.
        /// </summary>
        public void BoostCraft(CraftSlot slot, float boostMultiplier)
        {
            slot.BoostMultiplier = boostMultiplier;
            _workBenchStorage.IsDirty = true;
            _workBenchStorage.FlushAsync(this);
        }

        /// <summary>
        /// Clears the recipe and resets the multiplier to 1. It marks storage dirty but starts no
        /// flush here.
        /// </summary>
        public void CancelCraft(CraftSlot slot, bool refund)
        {
            slot.RecipeID = null;
            slot.Quantity = 0;
            slot.CraftPoints = 0;
            slot.BoostMultiplier = 1;
            slot.DoPipeline = false;
            slot.HasNotifiedFinished = false;
            _workBenchStorage.IsDirty = true;
        }

        /// <summary>
        /// Sets the flag that Save writes as HasNotifiedFinish, so the notice is not repeated after
        /// a reload.
        /// </summary>
        public void FinishNotified(CraftSlot slot)
        {
            slot.HasNotifiedFinished = true;
            _workBenchStorage.IsDirty = true;
        }

        /// <summary>
        /// Stops at the first finished slot and returns false for an empty list.
        /// </summary>
        public bool HasFinishedSlot
        {
            get
            {
                bool hasFinishedSlot = false;
                for (int i = 0; i < CraftSlots.Count; i++)
                {
                    hasFinishedSlot = CraftSlots[i].IsFinished;
                    if(hasFinishedSlot)
                        break;
                }
                return hasFinishedSlot;
            }
        }

        /// <summary>
        /// Only slots whose recipe's CatalystLevel equals catalystID gain points.
        /// </summary>
        public virtual void Catalyze(string catalystID, int craftPoints)
        {
            foreach (CraftSlot slot in CraftSlots)
            {
                if (slot.Unlocked || TaptitudeGame.ForceRecipeUnlock)
                {
                    if (slot.Recipe != null && slot.Recipe.CatalystLevel == catalystID)
                    {
                        // The cast drops fractions; for example, 40 points at boost 1.5 add 60.
                        slot.CraftPoints += (int)(craftPoints * slot.BoostMultiplier);
                        int ppl = slot.DoPipeline ? slot.Recipe.TotalCraftPoints : slot.Recipe.Output.CraftPoints;
                        // Caps progress at the point total for the whole order. For example, with
                        // 100 points per output, Quantity 6 and OutputQuantity 2, the cap is
                        // (100*6)/2 = 300, which is 3 crafts of 100.
                        slot.CraftPoints = Math.Min(slot.CraftPoints, (ppl * slot.Quantity) / slot.Recipe.OutputQuantity);
                        _workBenchStorage.IsDirty = true;
                    }
                }
            }
        }

        public void Update(GameEngineTime time)
        {
            _workBenchStorage.Update(time, this);
        }

        /// <summary>
        /// Gains per second of elapsed time, scaled by the boost. It skips slots with no recipe and
        /// slots already finished.
        /// </summary>
        public virtual void UpdateProgress(float seconds)
        {
            RecipeBook rb = ServiceCache<CraftingService>.Get(TaptitudeGame).RecipeBook;

            for (int i = 0; i < CraftSlots.Count; i++)
            {
                CraftSlot slot = CraftSlots[i];
                if (slot.Unlocked || TaptitudeGame.ForceRecipeUnlock)
                {
                    if (slot.RecipeID != null && slot.IsFinished == false)
                    {
                        // Truncation means a call where seconds times boost is below 1 adds
                        // nothing; for example, 0.5 seconds at boost 1 gives 0.
                        slot.CraftPoints += (int)(seconds * slot.BoostMultiplier);
                        // In pipeline mode the cap uses the recipe's TotalCraftPoints instead of
                        // only its output item's CraftPoints.
                        int ppl = slot.DoPipeline ? slot.Recipe.TotalCraftPoints : slot.Recipe.Output.CraftPoints;
                        slot.CraftPoints = Math.Min(slot.CraftPoints, (ppl * slot.Quantity) / slot.Recipe.OutputQuantity);
                        _workBenchStorage.IsDirty = true;
                    }
                }
            }
        }
    }
}
