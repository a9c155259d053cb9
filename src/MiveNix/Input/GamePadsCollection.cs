#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

#endregion

namespace MiveNix.Input {
    /// <summary>
    /// Fixed set of four slot pads plus a merged Any pad and a list of extra pads.
    /// </summary>
    public class GamePadsCollection : IEnumerable {
        #region Fields

        private readonly IGamePad[] _gamePads;

        private readonly List<IGamePad> _customGamePads;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GamePadsCollection"/> class.
        /// </summary>
        internal GamePadsCollection() {
            // One entry per PlayerIndex value; the indexer casts the enum straight to an array
            // index.
            _gamePads = new IGamePad[4];

            // Both branches install a keyboard pad, so slot one gets one whether or not a device
            // is connected.
            if (GamePad.GetState(PlayerIndex.One).IsConnected) {
                this[PlayerIndex.One] = new KeyboardGamePad();
            } else {
                this[PlayerIndex.One] = new KeyboardGamePad();
            }

            this[PlayerIndex.Two] = new BaseGamePad();
            this[PlayerIndex.Three] = new BaseGamePad();
            this[PlayerIndex.Four] = new BaseGamePad();

            _customGamePads = new List<IGamePad>();
			// Created after the slots are filled; it shares the array, so slot reassignments reach
			// it.
			Any = new AnyGamePad(_gamePads);
        }

        #endregion

        #region Indexers

        public IGamePad this[PlayerIndex player] {
            get { return _gamePads[(int) player]; }
            set {
				// Assigning a pad stamps it with this slot's index, which BaseGamePad uses to
				// choose the device it polls. A null value throws here.
				value.Index = PlayerIndexHelper.Convert(player);
                _gamePads[(int) player] = value;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the gamepad of the first player.
        /// </summary>
        /// <value>
        /// The first player ex.
        /// </value>
		public IGamePad PlayerOne { get { return this[PlayerIndex.One]; } set { this[PlayerIndex.One] = value; }}
        /// <summary>
        /// Gets or sets the gamepad of the second player.
        /// </summary>
        /// <value>
        /// The second player ex.
        /// </value>
		public IGamePad PlayerTwo { get { return this[PlayerIndex.Two]; } set { this[PlayerIndex.Two] = value; }}
        /// <summary>
        /// Gets or sets the gamepad of the third player.
        /// </summary>
        /// <value>
        /// The third player ex.
        /// </value>
		public IGamePad PlayerThree { get { return this[PlayerIndex.Three]; } set { this[PlayerIndex.Three] = value; }}
        /// <summary>
        /// Gets or sets the gamepad of the 4th player.
        /// </summary>
        /// <value>
        /// The fourth player ex.
        /// </value>
		public IGamePad PlayerFour { get { return this[PlayerIndex.Four]; } set { this[PlayerIndex.Four] = value; }}
        public IGamePad Any { get; private set; } 
        #endregion
		
		/// <summary>
		/// Yields the four slot pads only; Any and the extra pads are left out.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator() {
            yield return PlayerOne;
            yield return PlayerTwo;
            yield return PlayerThree;
            yield return PlayerFour;
        }

        #region Addition: 03/07/2014

		/// <summary>
		/// Add the specified gpCustom.
		/// </summary>
		/// <param name='gpCustom'>
		/// Gp custom.
		/// </param>
		public void Add(IGamePad gpCustom) {
			// Extra pads get no index and are updated after the slot pads and Any each frame.
			_customGamePads.Add(gpCustom);
		}

		public void Remove(IGamePad gpCustom) {}

        #endregion

        #region Real Players

        /// <summary>
        /// Set through the InputManager player properties, which also update the pad's Slot.
        /// </summary>
        public IGamePad FirstPlayer { get; internal set; }

        public IGamePad SecondPlayer { get; internal set; }

        public IGamePad ThirdPlayer { get; internal set; }

        public IGamePad ForthPlayer { get; internal set; }

        #endregion

        #region Custom players

		public IEnumerable<IGamePad> CustomGamePads {
			get { 
				return _customGamePads;
			}
		}

        #endregion
    }
}
