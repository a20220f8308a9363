// Stand-in for the native data-acquisition board library under the multimeter wrapper
// (Suite.Device.Multimeter.Wrapper). It finds two simulated boards, a 6- and a 4-channel
// multimeter, each channel with the sensor and pre-amplifier it reports attached. Each channel's
// voltage follows its own offset plus a 40 mV sine at 5 Hz. A scan started on a board samples its
// loaded channel queue continuously into the board's ring buffer, as 16-bit codes of the full
// scale that each channel's gain code selects; voltages beyond it saturate.
using System;
using System.Diagnostics;

namespace MultimeterBoard
{
	public static unsafe class BoardLibrary
	{
		public const int NoError = 0;
		public const int BadBoard = 1;
		public const int BadChannel = 2;
		public const int BadRange = 4;
		public const int NotRunning = 5;

		private const double SineAmplitude = 40.0;
		private const double SineFrequency = 5.0;
		private const int BufferSeconds = 10;

		private static readonly Stopwatch Clock = Stopwatch.StartNew();
		private static readonly object Lock = new object();
		private static Board[] _boards;

		private class Board
		{
			public int Serial;
			public int[] Sensors;
			public int[] PreAmps;
			public double[] OffsetsMilliVolt;
			public short[] Queue;
			public int[] QueueRanges;
			public int Rate;
			public double StartSeconds;
			public long ScanCount;
			public ushort[] Buffer;
			public bool IsScanning;
		}

		/// <summary>
		/// Finds the installed boards.
		/// </summary>
		public static void Initialize()
		{
			lock (Lock)
			{
				_boards = new[]
				{
					new Board
					{
						Serial = 10601,
						Sensors = new[] { 0, 1, 3, 5, 8, 9 },
						PreAmps = new[] { 0, 2, 1, 1, 0, 3 },
						OffsetsMilliVolt = new[] { 250.0, 120.0, -80.0, 310.0, 0.0, 900.0 }
					},
					new Board
					{
						Serial = 10402,
						Sensors = new[] { 0, 0, 1, 2 },
						PreAmps = new[] { 0, 0, 2, 0 },
						OffsetsMilliVolt = new[] { 400.0, 410.0, 150.0, -20.0 }
					}
				};
			}
		}

		public static int GetBoardCount()
		{
			return _boards == null ? 0 : _boards.Length;
		}

		public static int GetSerialNumber(int board)
		{
			return _boards[board].Serial;
		}

		public static int GetChannelCount(int board)
		{
			return _boards[board].Sensors.Length;
		}

		/// <summary>
		/// The sensor type and pre-amplifier codes that the channel's identification reports.
		/// </summary>
		public static int GetChannelId(int board, int channel, out int sensor, out int preAmp)
		{
			sensor = 7;
			preAmp = -1;
			if (board < 0 || board >= GetBoardCount())
			{
				return BadBoard;
			}
			Board b = _boards[board];
			if (channel < 0 || channel >= b.Sensors.Length)
			{
				return BadChannel;
			}
			sensor = b.Sensors[channel];
			preAmp = b.PreAmps[channel];
			return NoError;
		}

		/// <summary>
		/// Loads the channel/gain queue that the next scan samples, one entry per channel.
		/// </summary>
		public static int ALoadQueue(int board, short* channels, short* gains, int count)
		{
			if (board < 0 || board >= GetBoardCount())
			{
				return BadBoard;
			}
			Board b = _boards[board];
			var queue = new short[count];
			var ranges = new int[count];
			for (int i = 0; i < count; i++)
			{
				if (channels[i] < 0 || channels[i] >= b.Sensors.Length)
				{
					return BadChannel;
				}
				ranges[i] = RangeMilliVolt(gains[i]);
				if (ranges[i] == 0)
				{
					return BadRange;
				}
				queue[i] = channels[i];
			}
			lock (Lock)
			{
				b.Queue = queue;
				b.QueueRanges = ranges;
			}
			return NoError;
		}

		/// <summary>
		/// Starts sampling the loaded queue continuously at the rate (scans per second).
		/// </summary>
		public static int StartScan(int board, int rate)
		{
			if (board < 0 || board >= GetBoardCount())
			{
				return BadBoard;
			}
			Board b = _boards[board];
			lock (Lock)
			{
				if (b.Queue == null)
				{
					return BadChannel;
				}
				b.Rate = rate;
				b.Buffer = new ushort[rate * BufferSeconds * b.Queue.Length];
				b.ScanCount = 0;
				b.StartSeconds = Clock.Elapsed.TotalSeconds;
				b.IsScanning = true;
			}
			return NoError;
		}

		/// <summary>
		/// How many scans the running scan has taken so far.
		/// </summary>
		public static int GetStatus(int board, out long scanCount)
		{
			scanCount = 0;
			if (board < 0 || board >= GetBoardCount())
			{
				return BadBoard;
			}
			Board b = _boards[board];
			lock (Lock)
			{
				if (!b.IsScanning)
				{
					return NotRunning;
				}
				Acquire(b);
				scanCount = b.ScanCount;
			}
			return NoError;
		}

		/// <summary>
		/// The code of one queue entry in a scan still held by the ring buffer.
		/// </summary>
		public static ushort ReadSample(int board, long scan, int queuePosition)
		{
			Board b = _boards[board];
			lock (Lock)
			{
				int scansHeld = b.Buffer.Length / b.Queue.Length;
				if (scan < 0 || scan >= b.ScanCount || scan < b.ScanCount - scansHeld)
				{
					throw new ArgumentOutOfRangeException("scan");
				}
				return b.Buffer[(scan % scansHeld) * b.Queue.Length + queuePosition];
			}
		}

		public static int StopScan(int board)
		{
			if (board < 0 || board >= GetBoardCount())
			{
				return BadBoard;
			}
			lock (Lock)
			{
				_boards[board].IsScanning = false;
			}
			return NoError;
		}

		/// <summary>
		/// Takes the scans due since the last call into the ring buffer.
		/// </summary>
		private static void Acquire(Board b)
		{
			long due = (long)((Clock.Elapsed.TotalSeconds - b.StartSeconds) * b.Rate);
			int scansHeld = b.Buffer.Length / b.Queue.Length;
			for (long scan = Math.Max(b.ScanCount, due - scansHeld); scan < due; scan++)
			{
				double t = b.StartSeconds + (double)scan / b.Rate;
				for (int i = 0; i < b.Queue.Length; i++)
				{
					double volts = b.OffsetsMilliVolt[b.Queue[i]] + SineAmplitude * Math.Sin(2 * Math.PI * SineFrequency * t);
					double code = Math.Round((volts / b.QueueRanges[i] + 1.0) * 32768.0);
					b.Buffer[(scan % scansHeld) * b.Queue.Length + i] = (ushort)Math.Max(0, Math.Min(65535, code));
				}
			}
			b.ScanCount = Math.Max(b.ScanCount, due);
		}

		/// <summary>
		/// Bipolar full scale (mV) of a gain code: 4 = 1 V, 14 = 2 V, 0 = 5 V, 1 = 10 V.
		/// </summary>
		private static int RangeMilliVolt(short gain)
		{
			switch (gain)
			{
				case 4: return 1000;
				case 14: return 2000;
				case 0: return 5000;
				case 1: return 10000;
				default: return 0;
			}
		}
	}
}
