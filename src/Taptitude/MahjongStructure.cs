/*
 * Builds a layered tile layout from rows of characters, creating one MahjongNode for each
 * non-space character and placing it on screen, then links each node to the nodes beside it and on
 * the layers directly above and below. The constructor fills MahjongNodes through LoadStructure.
 * LoadStructure places every node first and only then runs HitTestNearbyNodes, because the
 * neighbour tests need all nodes to exist. SetCard and AddCardsToScreen then attach cards to nodes
 * and show them. RemoveNode hides a node's card and records the node in RemovedNodes by its Id,
 * but leaves it in MahjongNodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix;
using MiveNix.Input;
using MiveNix.Audio;
using MiveNix.Screens;
using Microsoft.Xna.Framework.Content;
using MiveNix.Util;
using MiveNix.Graphics;
using Taptitude.Screens;
using MiveNix.Animation;

namespace Taptitude
{
    public class MahjongStructure
    {
        private Vector2 _position;
        private MahjongScreen _screen;
        private ClockManager _clockManager;

        /// <summary>
        /// The lists must exist before LoadStructure runs, since LoadStructure clears and fills
        /// MahjongNodes.
        /// </summary>
        public MahjongStructure(ClockManager clockManager, Vector2 position, MahjongScreen mahjongScreen, List<List<string>> structureLayout)
        {
            _clockManager = clockManager;

            MahjongNodes = new List<MahjongNode>();
            RemovedNodes = new Dictionary<Guid, MahjongNode>();
            _position = position;
            _screen = mahjongScreen;

            // A layout with more layers than the screen has gameplay layers is refused. This keeps
            // the reversed layer index in AddCardsToScreen from dropping below zero.
            if (structureLayout.Count > _screen.GameplayLayers.Count)
            {
                throw new Exception("invalid layer count for strucutre");
            }

            LoadStructure(structureLayout);
        }

        public void SetCard(MahjongNode node, Frame frame)
        {
            // The card takes the node's shifted Position, so cards on higher layers sit up and to
            // the left, and it is scaled uniformly by the screen's CardScale. Whatever was in
            // node.Card is overwritten.
            MahjongCard card = new MahjongCard(_clockManager, _screen.Content, frame);
            card.Position = node.Position;
            card.Scale = new Vector2(_screen.CardScale, _screen.CardScale);
            node.Card = card;
        }

        public Dictionary<Guid, MahjongNode> RemovedNodes { get; set; }

        public List<MahjongNode> MahjongNodes { get; set; }

        /// <summary>
        /// node.Card must be set, or the first call throws. Removing the same node twice makes
        /// Dictionary.Add throw, since its Id is already a key. The node stays in MahjongNodes, so
        /// callers that want only live nodes must check RemovedNodes.
        /// </summary>
        public void RemoveNode(MahjongNode node)
        {
            node.Card.RemoveFromScreen();

            RemovedNodes.Add(node.Id, node);
        }

        public void AddCardsToScreen()
        {
            for (int i = 0; i < MahjongNodes.Count; i++)
            {
                if (MahjongNodes[i].Card != null)
                {
                    // Layer order is reversed. With four gameplay layers, structure layer 0 goes
                    // to GameplayLayers[3] and layer 3 goes to GameplayLayers[0]. Nodes without a
                    // card are skipped.
                    MahjongNodes[i].Card.AddToScreen(_screen.GameplayLayers[_screen.GameplayLayers.Count - 1 - MahjongNodes[i].LayerIndex]);
                }
            }
        }

        /// <summary>
        /// The layout is indexed by layer, then row, then character, and any character other than a
        /// space makes a tile. Each row and each layer is centred on _position independently, so
        /// rows of different lengths line up by their middles.
        /// </summary>
        private void LoadStructure(List<List<string>> structureLayout)
        {
            MahjongNodes.Clear();

            // CardIndex counts tiles across all layers in reading order, running from 0 to the
            // tile count minus one.
            int cardIndex = 0;

            for (int i = 0; i < structureLayout.Count; i++)
            {
                List<string> layer = structureLayout[i];

                float widthY = layer.Count * _screen.TileBoundingBox.Height;

                // Each layer is shifted up and to the left by an eighth of a tile per layer; layer
                // 2, for example, moves by a quarter of the tile width and height. The shift goes
                // only into Position, while NonOffsetPosition keeps the unshifted grid point that
                // hit tests use.
                Vector2 layerOffset = new Vector2(-_screen.TileBoundingBox.Width / 8, -_screen.TileBoundingBox.Height / 8) * i;

                for (int j = 0; j < layer.Count; j++)
                {
                    string line = layer[j];

                    float widthX = line.Length * _screen.TileBoundingBox.Width;

                    // Centres the rows vertically. With three rows of height H, widthY is 3H and
                    // the rows land at -H, 0 and +H.
                    float y = -(widthY / 2.0f) + 0.5f * _screen.TileBoundingBox.Height + j * _screen.TileBoundingBox.Height;

                    for (int k = 0; k < line.Length; k++)
                    {
                        if (line[k] != ' ')
                        {
                            // Each row is centred the same way. A row of four characters of width
                            // W gives x values of -1.5W, -0.5W, 0.5W and 1.5W, and a space still
                            // takes up its slot.
                            float x = -(widthX / 2.0f) + 0.5f * _screen.TileBoundingBox.Width + k * _screen.TileBoundingBox.Width;
                            MahjongNode node = new MahjongNode(_screen, this);
                            node.LayerIndex = i;
                            node.NonOffsetPosition = _position + new Vector2(x, y);
                            node.Position = node.NonOffsetPosition + layerOffset;
                            node.CardIndex = cardIndex;

                            MahjongNodes.Add(node);

                            cardIndex++;
                        }
                    }
                }
            }

            // Linking runs as a second pass so that every node on every layer already exists when
            // neighbours are tested.
            for (int layerIndex = 0; layerIndex < structureLayout.Count; layerIndex++)
            {
                List<MahjongNode> nodes = new List<MahjongNode>(MahjongNodes.Where(node => node.LayerIndex == layerIndex));
                for (int i = 0; i < nodes.Count; i++)
                {
                    HitTestNearbyNodes(nodes[i], nodes[i].LayerIndex);
                }
            }
        }

        /// <summary>
        /// Called with the node's own layer, this fills LeftNodes, RightNodes, TopNodes and
        /// BottomNodes, then calls itself once for the layer below and once for the layer above.
        /// Those calls fill BelowNodes or AboveNodes and do not recurse further, so only directly
        /// adjacent layers are linked.
        /// </summary>
        private void HitTestNearbyNodes(MahjongNode node, int layer)
        {
            Vector2 pos = node.NonOffsetPosition;

            // Check stuff on this layer
            BoundingRect brAbove = new BoundingRect(_screen.TileBoundingBox.Min, _screen.TileBoundingBox.Max);
            // A full tile rectangle over the node itself, used only to find overlapping tiles on
            // adjacent layers.
            brAbove.Translate(pos);

            BoundingRect brLeft = new BoundingRect(_screen.TileBoundingBox.Min, _screen.TileBoundingBox.Max);
            // The four side probes are tile rectangles moved one tile width or height left, right,
            // up or down from the node.
            brLeft.Translate(node.NonOffsetPosition - new Vector2(_screen.TileBoundingBox.Width, 0));

            BoundingRect brRight = new BoundingRect(_screen.TileBoundingBox.Min, _screen.TileBoundingBox.Max);
            brRight.Translate(node.NonOffsetPosition + new Vector2(_screen.TileBoundingBox.Width, 0));

            BoundingRect brTop = new BoundingRect(_screen.TileBoundingBox.Min, _screen.TileBoundingBox.Max);
            brTop.Translate(node.NonOffsetPosition - new Vector2(0, _screen.TileBoundingBox.Height));

            BoundingRect brBottom = new BoundingRect(_screen.TileBoundingBox.Min, _screen.TileBoundingBox.Max);
            brBottom.Translate(node.NonOffsetPosition + new Vector2(0, _screen.TileBoundingBox.Height));

            // Comparisons use unshifted grid positions, so the per-layer screen offset never
            // affects adjacency.
            List<MahjongNode> layerNodes = new List<MahjongNode>(MahjongNodes.Where(n => n.LayerIndex == layer));

            if (layerNodes.Count >= 0)
            {
                for (int i = 0; i < layerNodes.Count; i++)
                {
                    MahjongNode n = layerNodes[i];
                    if (n != node)
                    {
                        // Each candidate's box has Min and Max scaled by 0.9 before it is moved,
                        // so it is smaller than the probes. When the tile box surrounds the
                        // origin, a diagonal tile that only touches a probe along an edge is then
                        // not counted.
                        BoundingRect b = new BoundingRect(_screen.TileBoundingBox.Min * 0.9f, _screen.TileBoundingBox.Max * 0.9f);
                        b.Translate(n.NonOffsetPosition);

                        if (layer == node.LayerIndex)
                        {
                            if (BoundingRect.Intersect(b, brLeft))
                            {
                                node.LeftNodes.Add(n);
                            }

                            if (BoundingRect.Intersect(b, brRight))
                            {
                                node.RightNodes.Add(n);
                            }

                            if (BoundingRect.Intersect(b, brTop))
                            {
                                node.TopNodes.Add(n);
                            }

                            if (BoundingRect.Intersect(b, brBottom))
                            {
                                node.BottomNodes.Add(n);
                            }
                        }
                        else if (layer < node.LayerIndex)
                        {
                            if (BoundingRect.Intersect(b, brAbove))
                            {
                                node.BelowNodes.Add(n);
                            }
                        }
                        else if (layer > node.LayerIndex)
                        {
                            if (BoundingRect.Intersect(b, brAbove))
                            {
                                node.AboveNodes.Add(n);
                            }
                        }
                    }
                }
            }

            if (layer == node.LayerIndex)
            {
                // Now go up the layer stack and check others
                if (layer > 0)
                {
                    HitTestNearbyNodes(node, layer - 1);
                }
                if (layer < _screen.GameplayLayers.Count)
                {
                    HitTestNearbyNodes(node, layer + 1);
                }
            }
        }
    }
}
