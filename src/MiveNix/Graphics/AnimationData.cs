/*
 * Holds an array of frames and an index into it that Update moves forward by one step while not
 * paused. With looping on, the index wraps back to zero. With looping off, it stays on the last
 * frame. CurrentFrame reads the frame at the index, and Seek places the index directly.
 */
using System;
using System.Linq;

namespace MiveNix.Graphics
{
    public struct AnimationData
    {
        private Frame[] _frames;
        
        private bool _loop;
	
        private int _currentFrame;
        
        private bool _paused;

        public AnimationData(Frame[] frames, bool loop)
        {
            _frames = frames;
            _loop = loop;
            _currentFrame = 0;
            _paused = false;
        }

        public void Update()
        {
            if (!this._paused)
            {
                this._currentFrame++;
                if (this._loop)
                {
                    // Wraps the index, so with 4 frames an index of 3 steps to 4 and becomes 0.
                    this._currentFrame %= this._frames.Length;
                }
                else
                {
                    // Once the index reaches Length - 1 it stays there; with 4 frames it holds at
                    // 3.
                    _currentFrame = System.Math.Min(this._currentFrame, this._frames.Length - 1);
                }
            }
        }

        public void Pause()
        {
            this._paused = true;
        }

        public void Play()
        {
            this._paused = false;
        }

        public void Seek(int frame)
        {
            this._currentFrame = frame;
        }

        public Frame CurrentFrame
        {
            get { return _frames[_currentFrame]; }
        }
    }
}
