/*
 * Turns keyboard state into typed text. Each Update compares the current keyboard state with the
 * previous one to find keys that just went down, and types the first such key from the table.
 * While that key stays held, it types it again each time more than 0.25 seconds have passed. Shift
 * selects the shifted character, Back removes the last character, and the text builds up in
 * Result. Update must run once per frame so that the previous state and the repeat clock stay
 * current.
 */
using System;
using System.Collections.Generic;
using MiveNix.Input;
using MiveNix.Core;
using Microsoft.Xna.Framework.Input;

namespace Taptitude.Layout
{
    public class TextEditor
    {
        /// <summary>
        /// One entry of the key table: the key watched, the character typed without Shift, and the
        /// character typed while either Shift key is down.
        /// </summary>
        public struct KeyAction
        {
            public Keys Key;
            public char Char;
            public char ShiftChar;
        }

        public TextEditor(IInputManager inputManager)
        {
            _justPressed = new List<KeyAction>();
            _justReleased = new List<KeyAction>();
            _pressedKeyAction = new KeyAction();
            // Only keys in this table are watched. Their order decides which key wins when several
            // go down in the same update, because Update takes the first just-pressed entry. Back
            // is listed so that its presses are detected, but its characters are never typed
            // because DoKeyAction handles it separately.
            _interestedKeys = new List<KeyAction>(
            new KeyAction[] {
                new KeyAction { Key = Keys.Q, Char='q', ShiftChar='Q' },
                new KeyAction { Key = Keys.W, Char='w', ShiftChar='W' },
                new KeyAction { Key = Keys.E, Char='e', ShiftChar='E' },
                new KeyAction { Key = Keys.R, Char='r', ShiftChar='R' },
                new KeyAction { Key = Keys.T, Char='t', ShiftChar='T' },
                new KeyAction { Key = Keys.Y, Char='y', ShiftChar='Y' },
                new KeyAction { Key = Keys.U, Char='u', ShiftChar='U' },
                new KeyAction { Key = Keys.I, Char='i', ShiftChar='I' },
                new KeyAction { Key = Keys.O, Char='o', ShiftChar='O' },
                new KeyAction { Key = Keys.P, Char='p', ShiftChar='P' },           
                new KeyAction { Key = Keys.OemOpenBrackets, Char='[', ShiftChar='{' },
                new KeyAction { Key = Keys.OemCloseBrackets, Char=']', ShiftChar='}' },            
                new KeyAction { Key = Keys.OemBackslash, Char='\\', ShiftChar='\\' },
   
                new KeyAction { Key = Keys.A, Char='a', ShiftChar='A' },
                new KeyAction { Key = Keys.S, Char='s', ShiftChar='S' },
                new KeyAction { Key = Keys.D, Char='d', ShiftChar='D' },
                new KeyAction { Key = Keys.F, Char='f', ShiftChar='F' },
                new KeyAction { Key = Keys.G, Char='g', ShiftChar='G' },
                new KeyAction { Key = Keys.H, Char='h', ShiftChar='H' },
                new KeyAction { Key = Keys.J, Char='j', ShiftChar='J' },
                new KeyAction { Key = Keys.K, Char='k', ShiftChar='K' },
                new KeyAction { Key = Keys.L, Char='l', ShiftChar='L' },
                new KeyAction { Key = Keys.OemSemicolon, Char=';', ShiftChar=':' },
                new KeyAction { Key = Keys.OemQuotes, Char='\'', ShiftChar='"' },
   
                new KeyAction { Key = Keys.Z, Char='z', ShiftChar='Z' },
                new KeyAction { Key = Keys.X, Char='x', ShiftChar='X' },
                new KeyAction { Key = Keys.C, Char='c', ShiftChar='C' },
                new KeyAction { Key = Keys.V, Char='v', ShiftChar='V' },
                new KeyAction { Key = Keys.B, Char='b', ShiftChar='B' },
                new KeyAction { Key = Keys.N, Char='n', ShiftChar='N' },
                new KeyAction { Key = Keys.M, Char='m', ShiftChar='M' },
                new KeyAction { Key = Keys.OemComma, Char=',', ShiftChar='<' },
                new KeyAction { Key = Keys.OemPeriod, Char='.', ShiftChar='>' },
                new KeyAction { Key = Keys.OemQuestion, Char='/', ShiftChar='?' },

                new KeyAction { Key = Keys.Space, Char=' ', ShiftChar=' ' },
                new KeyAction { Key = Keys.D0, Char='0', ShiftChar=')' },
                new KeyAction { Key = Keys.D1, Char='1', ShiftChar='!' },
                new KeyAction { Key = Keys.D2, Char='2', ShiftChar='@' },
                new KeyAction { Key = Keys.D3, Char='3', ShiftChar='#' },
                new KeyAction { Key = Keys.D4, Char='4', ShiftChar='$' },
                new KeyAction { Key = Keys.D5, Char='5', ShiftChar='%' },
                new KeyAction { Key = Keys.D6, Char='6', ShiftChar='^' },
                new KeyAction { Key = Keys.D7, Char='7', ShiftChar='&' },
                new KeyAction { Key = Keys.D8, Char='8', ShiftChar='*' },
                new KeyAction { Key = Keys.D9, Char='9', ShiftChar='(' },

                new KeyAction { Key = Keys.OemMinus, Char='-', ShiftChar='_' },
                new KeyAction { Key = Keys.OemPlus, Char='=', ShiftChar='+' },

                new KeyAction { Key = Keys.Back, Char=' ', ShiftChar=' ' }
                });
            _inputManager = inputManager;
            Result = "";
        }

        public string Result { get; set; }

        /// <summary>
        /// Seconds a held key must stay down before it is typed again. The comparison is strict, so
        /// a key typed at 10.00 s repeats on the first update after 10.25 s, and each repeat
        /// restarts the wait.
        /// </summary>
        private float _repeatDuration = 0.25f;
        private TimeSpan _lastChanged;
        /// <summary>
        /// Keyboard state from the previous update. It starts as the default state with no keys
        /// down, so keys already held on the first update count as just pressed.
        /// </summary>
        private KeyboardState _oldState;

        private IInputManager _inputManager;

        private List<KeyAction> _justPressed;
        private List<KeyAction> _justReleased;
        /// <summary>
        /// The key currently being repeated. A default value (Keys.None) means no key is held, so
        /// the next fresh press can start input.
        /// </summary>
        KeyAction _pressedKeyAction;
        List<KeyAction> _interestedKeys;
        public void Update(GameEngineTime time)
        {
            // Both lists hold only this update's transitions, so they are emptied before
            // DetermineChanges refills them.
            _justPressed.Clear();
            _justReleased.Clear();

            KeyboardState state = _inputManager.KeyboardState;

            DetermineChanges(state);

            // While a key is held, new presses of other keys are not typed; only the held key
            // repeats.
            if (_pressedKeyAction.Key != Keys.None)
            {
                if ((time.TotalGameTime - _lastChanged).TotalSeconds > _repeatDuration)
                {
                    DoKeyAction(_pressedKeyAction, state);
                    _lastChanged = time.TotalGameTime;
                }
            }
            else if (_justPressed.Count > 0)
            {
                // With nothing held, the first fresh press in table order is typed at once and
                // becomes the held key for repeating.
                _pressedKeyAction = _justPressed[0];
                DoKeyAction(_pressedKeyAction, state);
                _lastChanged = time.TotalGameTime;
            }
            // Stored last, after DetermineChanges has read the old state, so the next update
            // compares against this one.
            _oldState = state;

        }

        /// <summary>
        /// Walks the key table once and records keys that went down or up since the last update. It
        /// clears the held key as soon as that key is no longer down, which lets Update pick a new
        /// press in the same call.
        /// </summary>
        void DetermineChanges(KeyboardState newState)
        {
            foreach (KeyAction keyAction in _interestedKeys)
            {
                Keys k = keyAction.Key;
                bool isPressed = newState.IsKeyDown(k);
                bool wasPressed = _oldState.IsKeyDown(k);
                if (isPressed && !wasPressed)
                {
                    _justPressed.Add(keyAction);
                }
                else if (wasPressed && !isPressed)
                {
                    _justReleased.Add(keyAction);
                }

                if (k == _pressedKeyAction.Key &&
                    !isPressed)
                {
                    _pressedKeyAction = new KeyAction();
                }
            }
        }

        /// <summary>
        /// Shift is read from the state passed in at the moment of typing. A repeat made while
        /// Shift is down therefore types the shifted character, even if the first press did not.
        /// </summary>
        void DoKeyAction(KeyAction keyAction, KeyboardState state)
        {
            bool isShift = state.IsKeyDown(Keys.LeftShift) ||
                           state.IsKeyDown(Keys.RightShift);
            if (keyAction.Key == Keys.Back)
            {
                // Back on empty text does nothing instead of failing in Substring.
                if (Result.Length > 0)
                {
                    Result = Result.Substring(0, Result.Length-1);
                }
            }
            else
            {
                Result += isShift ? keyAction.ShiftChar : keyAction.Char;
            }
        }

    }
}
