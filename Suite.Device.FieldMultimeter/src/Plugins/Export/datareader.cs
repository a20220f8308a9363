/*
 * Streams 4-byte float samples out of the DataCalibrated or DataRaw blob of the SensorData rows
 * that match one logger id and sensor id. A constructor runs Reset or ResetRaw, which opens the
 * query, reads the first row, and captures SampleRate and the blob column's ordinal. MoveNext asks
 * Request for four bytes and decodes them with BitConverter in machine byte order. Request keeps
 * an 8096-byte buffer filled from the blob with GetBytes and joins on the blobs of further
 * matching rows. Once fewer bytes than requested remain, it marks end of data and closes the
 * reader.
 */
namespace Suite.Device.FieldMultimeter.Plugins.Export
{
  using System;
  using System.Data.SQLite;

  internal class DataReader
  {
    public DataReader(SQLiteConnection connection, long sessionId, long sensorId)
    {
      this.connection_ = connection;
      this.sessionId_ = sessionId;
      this.sensorId_ = sensorId;
      this.Reset();
    }

    /// <summary>
    /// A raw value of true reads DataRaw; false behaves like the three-argument constructor and
    /// reads DataCalibrated.
    /// </summary>
    public DataReader(SQLiteConnection connection, long sessionId, long sensorId, bool raw)
    {
      this.connection_ = connection;
      this.sessionId_ = sessionId;
      this.sensorId_ = sensorId;
      if (raw)
      {
        this.ResetRaw();
      }
      else
      {
        this.Reset();
      }
    }

    public bool MoveNext()
    {
      // Any exception from Request or from decoding is swallowed, so MoveNext then returns false
      // without setting IsEof.
      bool ret = false;
      try
      {
        bool ok = this.Request(4); // one float
        if (ok)
        {
          this.Current = BitConverter.ToSingle(this.buffer_, (int)this.bufferPosition_);
          this.bufferPosition_ += 4; // one float
          // Position counts bytes, not samples, so after three successful calls it is 12.
          this.Position += 4; 
          ret = true;
        }
      }
      catch (Exception e)
      {
        var s = e.ToString();
      }
      return ret;
    }

    public float Current { get; private set; }
    public long SampleRate { get; private set; }
    public long Position { get; private set; }
    public bool IsEof { get; private set; }

    private bool Request(int requested)
    {
      bool ret = false;
      System.Diagnostics.Trace.Assert(this.reader_ != null);
      // After end of data, the closed reader is not touched again.
      if (this.IsEof)
      {
        return false;
      }

      long availableBytes = this.bufferLength_ - this.bufferPosition_;
      if (availableBytes < requested)
      {
        // The unread bytes move to the buffer's start and the rest of the buffer is refilled. For
        // example, with length 8096 and position 8094, 2 bytes are left over, capacity is 8094,
        // and new data is written from index 2.
        long capacity = this.buffer_.Length - availableBytes;
        // move remainder to begining
        for (int i = 0; i < availableBytes; ++i)
        {
          this.buffer_[i] = this.buffer_[this.bufferPosition_ + i];
        }

        long written = 0;
        while (written < capacity)
        {
          // A value of -1 means no row is loaded or the current row's blob is used up, so the next
          // row is read and its blob is read from offset 0.
          if (this.fieldOffset_ == -1)
          {
            bool ok = this.reader_.Read();  // load next row
            if (!ok)
            {
              break;
            }
            else
            {
              this.fieldOffset_ = 0;
            }
          }

          System.Diagnostics.Trace.Assert(this.fieldOffset_ >= 0);
          int wrPos = (int)(availableBytes + written);
          int wrLen = (int)(capacity - written);
          long read = this.reader_.GetBytes(this.dataColumnIdx_,
                                      this.fieldOffset_,
                                      this.buffer_,
                                      wrPos,
                                      wrLen);
          // GetBytes returns 0 at the end of the field, which switches to the next row on the
          // following pass.
          if (read != 0)
          {
            written += read;
            this.fieldOffset_ += read;
          }
          else
          {
            this.fieldOffset_ = -1;
          }

        }

        // update available bytes count
        this.bufferLength_ = written + availableBytes;
        this.bufferPosition_ = 0;

        availableBytes = this.bufferLength_; // update

        // If the refill cannot reach the requested size, the leftover bytes are dropped. For
        // example, with 2 bytes left and no more rows, the length becomes 2, IsEof is set, and the
        // reader is closed.
        if (requested <= availableBytes)
        {
          ret = true;  // ok
        }
        else
        {
          this.IsEof = true;
          this.reader_.Close();
        }
      }
      else
      {
        ret = true;
      }

      return ret;
    }

    private void Reset()
    {
      using (var command = this.connection_.CreateCommand())
      {
        command.CommandText = "SELECT SampleRate, DataCalibrated FROM SensorData WHERE LoggerId = @sessionId AND SensorId = @sensorId";
        command.Parameters.AddWithValue("@sessionId", this.sessionId_);
        command.Parameters.AddWithValue("@sensorId", this.sensorId_);
        this.reader_ = command.ExecuteReader();


        // When no row matches, the reader is at end of data from the start, so the first MoveNext
        // returns false.
        if (this.reader_.Read())
        {
          this.SampleRate = Util.ReadField<long>(this.reader_, "SampleRate");
          this.dataColumnIdx_ = this.reader_.GetOrdinal("DataCalibrated");

          this.Position = 0;
          this.IsEof = false;
          this.fieldOffset_ = 0;
        }
        else
        {
          this.Position = 0;
          this.IsEof = true;
          this.fieldOffset_ = -1;
          this.reader_.Close();
        }

      }
    }

    private void ResetRaw()
    {
      using (var command = this.connection_.CreateCommand())
      {
        command.CommandText = "SELECT SampleRate, DataRaw FROM SensorData WHERE LoggerId = @sessionId AND SensorId = @sensorId";
        command.Parameters.AddWithValue("@sessionId", this.sessionId_);
        command.Parameters.AddWithValue("@sensorId", this.sensorId_);
        this.reader_ = command.ExecuteReader();

        if (this.reader_.Read())
        {
          this.SampleRate = Util.ReadField<long>(this.reader_, "SampleRate");
          this.dataColumnIdx_ = this.reader_.GetOrdinal("DataRaw");

          this.Position = 0;
          this.IsEof = false;
          this.fieldOffset_ = 0;
        }
        else
        {
          this.Position = 0;
          this.IsEof = true;
          this.fieldOffset_ = -1;
          this.reader_.Close();
        }
      }
    }

    private readonly byte[] buffer_ = new byte[8096];
    private readonly SQLiteConnection connection_;
    private readonly long sessionId_;
    private readonly long sensorId_;

    private long bufferPosition_;
    private long bufferLength_;

    private SQLiteDataReader reader_;
    /// <summary>
    /// Byte offset into the current row's blob, or -1 when the next row must be read.
    /// </summary>
    private long fieldOffset_;
    private int dataColumnIdx_;
  }
}
