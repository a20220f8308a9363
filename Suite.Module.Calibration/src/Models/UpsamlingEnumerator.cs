/*
 * Provides endless streams of values that are read one step per data sample. ConstantEnumerator
 * returns the same value on every step. UpsamlingEnumerator returns each source value scaleFactor
 * times in a row. When the optional filter rejects a value, that enumerator keeps returning the
 * previous one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Suite.Module.Calibration.Models
{
    class ConstantEnumerator<T> : IEnumerator<T>
    {
        private readonly T _value;

        public ConstantEnumerator(T value)
        {
            _value = value;
        }

        /// <summary>
        /// Never ends, so a reader can take as many values as it has samples.
        /// </summary>
        public bool MoveNext()
        {
            return true;
        }

        public object Current => _value;
        T IEnumerator<T>.Current => _value;

        public void Reset()
        {

        }

        public void Dispose()
        {

        }
    }

    /// <summary>
    /// Upsamples enumerable data by repeating values, e.g. 10, 12, 18, 24 => 10, 10, 10, 12, 12, 12, 18, 18, 18, 24, 24, 24
    /// </summary>
    class UpsamlingEnumerator<T> : IEnumerator<T>
    {
        private readonly IEnumerable<T> _data;

        public delegate bool Filter(T value);
        private readonly Filter _filter;

        private IEnumerator<T> _currentEnumerator = null;
        private T _current = default (T);
        private readonly int _scaleFactor;
        /// <summary>
        /// Counts the steps taken; a new source value is pulled whenever it is a multiple of
        /// _scaleFactor.
        /// </summary>
        private int _currentIdx = 0;
        private bool _isAtEnd = false;
        public UpsamlingEnumerator(int scaleFactor, IEnumerable<T> data, Filter filter = null )
        {
            if (scaleFactor <= 0)
            {
                throw new ArgumentException("scaleFactor must be a positive integer");
            }

            if (data == null)
            {
                throw new ArgumentException("data may not be null");
            }

            _data = data;
            _filter = filter;
            _scaleFactor = scaleFactor;
            Reset();
        }


        public bool MoveNext()
        {
            bool enumerationOk;
            // With scaleFactor 3, steps 0, 3, 6 … pull the next source value and the steps in
            // between repeat it. The end is only detected on a pulling step, so 4 source values
            // yield 12 true results and then false.
            if (_isAtEnd == false && _currentIdx % _scaleFactor ==0)
            {
                enumerationOk = _currentEnumerator.MoveNext();
                if (enumerationOk)
                {
                    // A rejected value leaves _current unchanged: the previous value, or
                    // default(T) if nothing was accepted yet.
                    if (_filter == null || _filter(_currentEnumerator.Current))
                    {
                        _current = _currentEnumerator.Current;
                    }
                }
                else
                {
                    _isAtEnd = true;
                }
            }
            else
            {
                enumerationOk = _isAtEnd == false;
            }

            // Once at the end the index stops growing, so every later call takes the else branch
            // and returns false.
            if (_isAtEnd == false)
            {
                _currentIdx++;
            }

            return enumerationOk;
        }

        public T Current
        {
            get
            {
                CheckAccess();
                return _current;
            }

        }

        object IEnumerator.Current
        {
            get
            {
                CheckAccess();
                return _current;
            }
        }

        public double LastValid { get; private set; }

        public void Reset()
        {
            _currentEnumerator = _data.GetEnumerator();
            _current = default (T);
            _isAtEnd = false;
            LastValid = 0;
        }

        public void Dispose()
        {
        }


        private void CheckAccess()
        {
            if (_currentEnumerator == null)
            {
                throw new InvalidOperationException();
            }
        }
    }
}
