/*
 * Represents one position of a mahjong layout as a node in a neighbour graph, with lists of
 * adjacent nodes left, right, top, bottom, above and below. SetCard and RemoveNode hand the node
 * to its MahjongStructure. That structure's RemovedNodes dictionary, keyed by each node's Id, is
 * the state IsRemovable reads. A node is free when it is not removed, nothing above it remains,
 * and its whole left or whole right side is cleared.
 */
namespace Taptitude {
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using MiveNix.Graphics;
    using MiveNix.Screens;
    using MiveNix.Util;
    using MiveNix.Animation;
    using Taptitude.Screens;
    
    public class MahjongNode {
        public List<MahjongNode> LeftNodes = new List<MahjongNode>();
        
        public List<MahjongNode> RightNodes = new List<MahjongNode>();
        
        public List<MahjongNode> TopNodes = new List<MahjongNode>();
        
        public List<MahjongNode> BottomNodes = new List<MahjongNode>();
        
        public List<MahjongNode> AboveNodes = new List<MahjongNode>();
        
        public List<MahjongNode> BelowNodes = new List<MahjongNode>();
        
        public MahjongNode(MahjongScreen screen, MahjongStructure structure) {
            this.Screen = screen;
            this.Structure = structure;
            // A fresh Guid per node keys it in removed-node dictionaries.
            Id = Guid.NewGuid();
        }
        
        public int CardIndex {
            get;
            set;
        }
        
        public MahjongCard Card {
            get;
            set;
        }
        
        public Vector2 Position {
            get;
            set;
        }
        
        public Vector2 NonOffsetPosition {
            get;
            set;
        }
        
        public int LayerIndex {
            get;
            set;
        }
        
        public Guid Id {
            get;
            set;
        }
        
        public MahjongStructure Structure {
            get;
            set;
        }
        
        private MahjongScreen Screen {
            get;
            set;
        }
        
        public void SetCard(Frame frame) {
            this.Structure.SetCard(this, frame);
        }
        
        public void RemoveNode() {
            this.Structure.RemoveNode(this);
        }
        
        public bool IsRemovable() {
            return IsRemovable(this.Structure.RemovedNodes);
        }
        
        /// <summary>
        /// The removed set is passed in, so the answer depends only on that set and not on the
        /// structure's own RemovedNodes.
        /// </summary>
        public bool IsRemovable(Dictionary<Guid, MahjongNode> removedNodes) {
            if (removedNodes.ContainsKey(Id)) {
                return false;
            }
            for (int i = 0; i < AboveNodes.Count; i++) {
                if (!removedNodes.ContainsKey(AboveNodes[i].Id)) {
                    return false;
                }
            }
            // An empty side list leaves its flag true, so a node with no left or no right
            // neighbours is free once uncovered.
            bool leftHasEmptyNodes = true;
            bool rightHasEmptyNodes = true;
            for (int i = 0; i < LeftNodes.Count; i++) {
                if (!removedNodes.ContainsKey(LeftNodes[i].Id)) {
                    leftHasEmptyNodes = false;
                    break;
                }
            }
            for (int i = 0; i < RightNodes.Count; i++) {
                if (!removedNodes.ContainsKey(RightNodes[i].Id)) {
                    rightHasEmptyNodes = false;
                    break;
                }
            }
            // Example: if one left node is still present and one of two right nodes is present,
            // the result is false; if the right side were empty or fully removed, it would be
            // true.
            if (!leftHasEmptyNodes) {
                return rightHasEmptyNodes;
            }
            return true;
        }
    }
}
