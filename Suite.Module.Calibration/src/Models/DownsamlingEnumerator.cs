/*
 * Reduces a sequence by reading it in groups of scaleFactor items and yielding one value per
 * group: the filter's result over the buffered items, or the group's first item when no filter is
 * given. A shorter last group still yields a value, and enumeration ends after it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Suite.Module.Calibration.Models
{
	internal class DownsamlingEnumerator<T> : IEnumerator<T>
	{
		 /// <summary>
		 /// Receives the shared buffer and how many leading slots the current group filled; later
		 /// slots still hold items from an earlier group, so a filter must read only the first
		 /// valueCount entries.
		 /// </summary>
		 public delegate T Filter(T[] value, int valueCount);

		 private readonly IEnumerable<T> _data;
		private readonly Filter _filter;
		private readonly T[] _filterBuffer;
		private IEnumerator<T> _currentEnumerator;
		private T _current;
		private readonly int _scaleFactor;
		private bool _isAtEnd;

		public DownsamlingEnumerator(int scaleFactor, IEnumerable<T> data, Filter filter = null)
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

			_filterBuffer = new T[_scaleFactor];
			Reset();
		}

		/// <summary>
		/// With scaleFactor 3, items 1 to 7 and no filter, the calls yield 1, 4 and 7; the group
		/// holding only 7 sets the end flag, so the fourth call returns false without reading
		/// again.
		/// </summary>
		public bool MoveNext()
		{
			var ok = false;
			if (!_isAtEnd)
			{
				var count = 0;
				var isAtEndTemp = false;
				for (var i = 0; i < _scaleFactor; i++)
				{
					if (_currentEnumerator.MoveNext())
					{
						_filterBuffer[i] = _currentEnumerator.Current;
						count++;
					}
					else
					{
						isAtEndTemp = true;
						break;
					}
				}

				if (count != 0)
				{
					if (_filter != null)
					{
						_current = _filter(_filterBuffer, count);
					}
					else
					{
						_current = count != 0 ? _filterBuffer[0] : _current;
					}
				}

				_isAtEnd = isAtEndTemp;

				ok = count != 0;
			}
			else
			{
				// Once the end is reached, this returns false.
				ok = false;
			}

			return ok;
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

		public void Reset()
		{
			_currentEnumerator = _data.GetEnumerator();
			_current = default(T);
			_isAtEnd = false;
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
