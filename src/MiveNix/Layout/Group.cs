/*
 * Shows a titled, vertical list of items. A header text block sits first in an inner stack panel,
 * and each item follows it inside a GroupItem wrapper. The wrapper's background texture marks the
 * item as the only, first, last or a middle entry. Items arrive through AddItem, AddItemAt and
 * RemoveItem, or from a bound collection via SetItemSource, whose change events are turned into
 * the same insert and remove calls. Focus is passed down to the first focusable item, and item
 * focus changes are forwarded to the wrapping GroupItem with the screen's clock manager.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Graphics;
using MiveNix.Util;

namespace MiveNix.Layout
{
    public class Group : ZoomUIControl
    {
        /// <summary>
        /// Scale applied to the header text block.
        /// </summary>
        const float c_fontScale = 0.5f;
        /// <summary>
        /// Stack panel child index of the first item wrapper; child 0 holds the header text block,
        /// so every item position is offset by this.
        /// </summary>
        const int itemStart = 1;

        TextBlock _textBlock;
        /// <summary>
        /// Wrapper backgrounds: _both for a lone item, _top for the first, _bottom for the last and
        /// _none for items in between.
        /// </summary>
        Texture2D _both, _top, _bottom, _none;
        Thickness _thickness = new Thickness(13);
        StackPanel _itemStackPanel;
        INotifyCollectionChanged _itemSource;
        /// <summary>
        /// Builds an ItemBase for a data object from the bound source; it is kept so later
        /// collection changes create items the same way.
        /// </summary>
        Func<MiveNix.Screens.ScreenLayer, object, ItemBase> _containerGenerator;
        public Group(MiveNix.Screens.ScreenLayer layer, SpriteFont font)
            : base(layer)
        {
            this.Sprite.ViewportCullingEnabled = true;
            this.VerticalAlignment = VerticalAlignment.Top;
            this.Margin = new MiveNix.Util.Thickness(10);
            
            _itemStackPanel = new StackPanel { Orientation = Orientation.Vertical};

            _textBlock = new TextBlock(font)
            {
                Scale = new Vector2(c_fontScale),
            };
            // The header is added first so it occupies child 0, the slot that itemStart skips.
            _itemStackPanel.Children.Add(_textBlock);
            // The four wrapper textures are loaded from content by asset name.
            _both = layer.Screen.ScreenManager.Game.Content.Load<Texture2D>("GroupItemBoth");
            _top = layer.Screen.ScreenManager.Game.Content.Load<Texture2D>("GroupItemTop");
            _bottom = layer.Screen.ScreenManager.Game.Content.Load<Texture2D>("GroupItemBottom");
            _none = layer.Screen.ScreenManager.Game.Content.Load<Texture2D>("GroupItemNone");
            this.Children.Add(_itemStackPanel);
        }

        public void AddItem(ItemBase i)
        {
            // Appending is inserting at the current count, which takes the last-item branch in
            // AddItemAt.
            AddItemAt(i, ItemCount);
        }

        /// <summary>
        /// Inserts i at item position index (0 to ItemCount) and retextures the neighbour whose
        /// role changes. Only a first or last neighbour is touched; a middle insertion gets _none
        /// and leaves both neighbours as they are. Example: with items A and B, inserting at 2
        /// turns B from _bottom to _none and gives the new wrapper _bottom.
        /// </summary>
        public void AddItemAt(ItemBase i, int index)
        {
            GroupItem group = null;

            // Only the header is present, so the new item is alone and gets the single-item
            // texture.
            if (_itemStackPanel.Children.Count == 1)
            {
                group = new GroupItem(_both, _thickness);
            }
            else if (index == 0)
            {
                // The current first item moves down to second place.
                GroupItem first = (GroupItem)_itemStackPanel.Children[itemStart];
                // Two children means one existing item, which now becomes the last and so takes
                // the bottom texture.
                if (_itemStackPanel.Children.Count == 2)
                {
                    //only have two now
                    first.Texture = _bottom;
                }
                else
                {
                    first.Texture = _none;
                }

                group = new GroupItem(_top, _thickness);
            }
            else if (index == ItemCount)
            {
                // The current last item moves up to second-last.
                GroupItem last = (GroupItem)_itemStackPanel.Children[_itemStackPanel.Children.Count - 1];

                // One existing item, which now becomes the first.
                if (_itemStackPanel.Children.Count == 2)
                {
                    //only have two now
                    last.Texture = _top;
                }
                else
                {
                    last.Texture = _none;
                }

                group = new GroupItem(_bottom, _thickness);
            }
            else
            {
                group = new GroupItem(_none, _thickness);
            }

            // The wrapper, the item and the item's back reference to this group are linked before
            // insertion.
            group.Item = i;
            i.Group = this;
            group.Children.Add(i);

            // Offset by itemStart so the header stays at child 0.
            _itemStackPanel.Children.Insert(itemStart + index, group);

            // While the group holds focus, the focus handler is run again with the new item in
            // place.
            if (HasFocus)
                OnGotFocus();
        }

        /// <summary>
        /// Detaches i and drops its GroupItem wrapper. It then recomputes every wrapper's texture
        /// from its new position, instead of patching neighbours as AddItemAt does.
        /// </summary>
        public void RemoveItem(ItemBase i)
        {
            i.Group = null;

            _itemStackPanel.Children.Remove(i);

            GroupItem group = null;
            
            // Only the first wrapper holding i is removed; the search stops there.
            foreach (var v in _itemStackPanel.Children)
            {
                GroupItem gi = v as GroupItem;
                if (gi != null && gi.Children.Contains(i))
                {
                    gi.Children.Remove(i);
                    group = gi;
                    break;
                }
            }

            if (group != null)
            {
                _itemStackPanel.Children.Remove(group);
            }
            //assign new textures based on position
            int j = 0;
            // j counts wrappers only, so it is the item index, and the last item's index is Count
            // - 1 - itemStart. Example: header plus three wrappers gives Count 4, so j 0 gets
            // _top, 1 gets _none and 2 gets _bottom.
            foreach (var v in _itemStackPanel.Children)
            {
                var gi = v as GroupItem;
                if (gi != null)
                {
                    // Count 2 means header plus one wrapper, so the lone item gets _both. This
                    // test comes before the last-item test, which would also match j 0.
                    if (j == 0 && _itemStackPanel.Children.Count == 2)
                    {
                        //only one
                        gi.Texture = _both;
                    }
                    else if (j == _itemStackPanel.Children.Count - 1 - itemStart)
                    {
                        gi.Texture = _bottom;
                    }
                    else if (j == 0)
                    {
                        gi.Texture = _top;
                    }
                    else
                    {
                        gi.Texture = _none;
                    }
                    j++;
                }
            }
        }

        /// <summary>
        /// Adds an item for each element already in the source, when the source is enumerable, then
        /// subscribes to its changes so later edits are mirrored. The generator is stored for use
        /// by the change handler.
        /// </summary>
        public void SetItemSource (INotifyCollectionChanged itemSource, Func<MiveNix.Screens.ScreenLayer, object, ItemBase> containerGenerator)
        {
            _itemSource = itemSource;
            _containerGenerator = containerGenerator;

            // A source that is not enumerable starts empty and only receives items through change
            // events.
            var itemSourceEnumerable = itemSource as System.Collections.IEnumerable;

            if (itemSourceEnumerable != null)
            {
                foreach (var item in itemSourceEnumerable)
                {
                    AddItem(_containerGenerator(base.ScreenLayer, item));
                }
            }

            itemSource.CollectionChanged += ItemSourceCollectionChanged;
        }

        /// <summary>
        /// Mirrors source changes onto the item list using the event's starting indexes as item
        /// positions; the header offset is applied inside AddItemAt and skipped by ItemAtIndex.
        /// </summary>
        private void ItemSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // New elements are inserted at consecutive positions from NewStartingIndex,
                    // which keeps the source order.
                    int index = e.NewStartingIndex;
                    foreach (var item in e.NewItems)
                    {
                        AddItemAt(_containerGenerator(base.ScreenLayer, item), index++);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    int oldIndex = e.OldStartingIndex;
                    foreach (var item in e.OldItems)
                    {
                        RemoveItem(ItemAtIndex(oldIndex++));
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                case NotifyCollectionChangedAction.Replace:
                    // Reset and Replace rebuild the whole list. The page's LastFocusItem is
                    // cleared, every item is removed from the end backwards, and the list is
                    // refilled from the sender's current contents.
                    Page.LastFocusItem = null;
                    for (int i = ItemCount - 1; i >= 0; i--)
                    {
                        RemoveItem(ItemAtIndex(i));
                    }
                    foreach (var item in sender as System.Collections.IEnumerable)
                    {
                        AddItem(_containerGenerator(base.ScreenLayer, item));
                    }
                    break;
                // Move and any other action are not supported.
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Walks the wrappers counting items; returns the position of item, or -1 if this group
        /// does not hold it.
        /// </summary>
        public int IndexOfItem(ItemBase item)
        {
            int i = 0;
            foreach (var v in _itemStackPanel.Children)
            {
                var g = (v is GroupItem) ? (v as GroupItem).Children[0] : null;
                if (g is ItemBase)
                {
                    if (g == item)
                    {
                        return i;
                    }
                    i++;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the item at position i by the same walk as IndexOfItem, or null when i is
        /// negative or past the end.
        /// </summary>
        public ItemBase ItemAtIndex(int i)
        {
            int j = 0;
            foreach (var v in _itemStackPanel.Children)
            {
                var g = (v is GroupItem) ? (v as GroupItem).Children[0] : null;
                if (g is ItemBase)
                {
                    if (i == j)
                        return g as ItemBase;
                    j++;
                }
            }
            return null;
        }
        /// <summary>
        /// Counted by walking the children on every read, so loops that test it pay a full pass
        /// each time.
        /// </summary>
        public int ItemCount
        {
            get
            {
                int i = 0;
                foreach (var v in _itemStackPanel.Children)
                {
                    var g = (v is GroupItem && (v as GroupItem).Children[0] is ItemBase);
                    if (g)
                    {
                        i ++;
                    }
                }
                return i;
            }
        }
       
        public string Text
        {
            get
            {
                return _textBlock.Text;
            }
            set
            {
                _textBlock.Text = value;
            }
        }
        public override void OnGotFocus()
        {
            base.OnGotFocus();
        }

        /// <summary>
        /// Gives focus to the first item after the header whose SkipFocus is false; nothing happens
        /// if there is none.
        /// </summary>
        internal void RouteFocus()
        {
            for (int i = itemStart; _itemStackPanel.Children.Count > i; ++i)
            {
                var item = _itemStackPanel.Children[i];
                if (item.Children.Count > 0)
                {
                    var it = item.Children[0] as ItemBase;
                    if (it != null && !it.SkipFocus)
                    {
                        it.HasFocus = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Items are expected to be direct children of their GroupItem wrapper, which receives the
        /// screen clock manager for its focus handling.
        /// </summary>
        internal void OnItemGotFocus(ItemBase itemBase)
        {
            var gi = (GroupItem) itemBase.Parent;
            gi.OnItemGotFocus(base.ScreenLayer.Screen.ClockManager);
        }

        internal void OnItemLostFocus(ItemBase itemBase)
        {
            var gi = (GroupItem)itemBase.Parent;
            gi.OnItemLostFocus(base.ScreenLayer.Screen.ClockManager);
        }

        /// <summary>
        /// Owning page; only code in this assembly can set it.
        /// </summary>
        public Page Page
        {
            get;
            internal set;
        }

        /// <summary>
        /// Colour is taken from the owning page.
        /// </summary>
        public override ZoomUIControl ColorParent
        {
            get { return Page; }
        }
    }
}
