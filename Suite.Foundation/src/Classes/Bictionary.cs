/*
 * Keeps two dictionaries that always receive the same pairs, one keyed by left and one by right,
 * so a lookup in either direction is a single hash lookup.
 */
using System.Collections;
using System.Collections.Generic;

namespace Suite.Foundation.Classes
{
    /// <summary>
    ///     A one-to-one map that looks up in both directions.
    /// </summary>
    public class Bictionary<TLeft, TRight> : IEnumerable<KeyValuePair<TLeft, TRight>>
    {
        private readonly Dictionary<TLeft, TRight> _leftToRight = new Dictionary<TLeft, TRight>();
        private readonly Dictionary<TRight, TLeft> _rightToLeft = new Dictionary<TRight, TLeft>();

        public void Add(TLeft left, TRight right)
        {
            // Dictionary.Add throws ArgumentException on a duplicate key, so a left or right value
            // that is already present is refused.
            _leftToRight.Add(left, right);
            _rightToLeft.Add(right, left);
        }

        /// <summary>
        /// A missing left returns the caller's default instead of throwing, unlike GetLeft.
        /// </summary>
        public TRight GetRightOrDefault(TLeft left, TRight defaultValue)
        {
            return _leftToRight.TryGetValue(left, out var right) ? right : defaultValue;
        }

        public TLeft GetLeft(TRight right)
        {
            // Throws KeyNotFoundException when the right value was never added.
            return _rightToLeft[right];
        }

        public IEnumerator<KeyValuePair<TLeft, TRight>> GetEnumerator()
        {
            // Enumerates the pairs through the left-keyed dictionary.
            return _leftToRight.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
