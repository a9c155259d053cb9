/*
 * Draws one frame of the level in a fixed order: grid tiles, tree entities with TextureRenderer,
 * then GemRenderer, the player's SpacemanRenderer, tree entities with HitBoxRenderer, and last the
 * player's Digging overlay. Every draw shares one matrix that combines the caller's transform with
 * the camera's.
 */
using System;
using MiveNix.Graphics;
using Microsoft.Xna.Framework;
using MoonMiner.Entities;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using MiveNix.Input;
using XnaEngine.Components;
using MiveNix.Animation;

namespace MoonMiner.Components
{
    class LightRenderer : DependantComponent
    {
        private List<Entity> items = new List<Entity>();

        protected override Type[] Dependencies 
        { 
            get 
            { 
                return new[] { typeof(Contents), typeof(Camera) };
            } 
        }        

        public void Draw(DrawingContext context, ref Matrix global)
        {
            var camera = Entity.GetComponent<Camera>();
            var tree = Entity.GetComponent<ItemTree>();
            var bounds = Entity.GetComponent<BoundingBox>().Bounds;
            var rendering = global * camera.Transform;
            var grid = Entity.GetComponent<ItemGrid>();
            // The grid draws its whole 19 by 19 window regardless of the view.
            grid.Draw(context, ref rendering);
            items.Clear();

            // Only tree entities whose bounds overlap the camera's view are drawn. items is
            // cleared before each query because GetItems appends.
            tree.GetItems<TextureRenderer>(camera.BoundingBox, items);
            foreach (var item in items)
            {
                var renderer = item.GetComponent<TextureRenderer>();
                renderer.Draw(context, ref rendering);
            }

            items.Clear();
            tree.GetItems<GemRenderer>(camera.BoundingBox, items);
            foreach (var item in items)
            {
                var renderer = item.GetComponent<GemRenderer>();
                renderer.Draw(context, ref rendering);
            }

            // The player must carry a SpacemanRenderer and a Digging component, since both are
            // drawn without null checks.
            var player = Entity.GetComponent<HasPlayer>().Player;
            var spacemanRenderer = player.GetComponent<SpacemanRenderer>();
            spacemanRenderer.Draw(context, ref rendering);

            items.Clear();
            tree.GetItems<HitBoxRenderer>(camera.BoundingBox, items);
            foreach (var item in items)
            {
                var renderer = item.GetComponent<HitBoxRenderer>();
                renderer.Draw(context, ref rendering);
            }

            var sweeper = player.GetComponent<Digging>();
            sweeper.Draw(context, ref rendering);
            
        }
    }
}
