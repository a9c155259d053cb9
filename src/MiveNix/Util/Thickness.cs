/*
 * Holds four read-only edge values in left, top, right, bottom order, which is also the parameter
 * order of BoundingRect.Expand.
 */
namespace MiveNix.Util
{
    public struct Thickness
    {
        float _left, _top, _right, _bottom;

        /// <summary>
        /// Uses the same value for all four edges.
        /// </summary>
        public Thickness(float thickness)
        {
            _left = _top = _right = _bottom = thickness;
        }

        public Thickness(float left, float top, float right, float bottom)
        {
            _left = left;
            _top = top;
            _right = right;
            _bottom = bottom;
        }

        public float Left
        {
            get { return _left; }
        }

        public float Top
        {
            get { return _top; }
        }

        public float Right
        {
            get { return _right; }
        }

        public float Bottom
        {
            get { return _bottom; }
        }
    }
}
