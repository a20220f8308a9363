namespace MivetixClientEnv.LPI.V3_0
{
	using System.IO;
	using PririNix;

	using ConfigSchema = Types.ConfigSchema;
	using LogWindow = Types.LogWindow;
	using EvaluateResult = Types.EvaluateResult;
	using StoreExpressionResult = Types.StoreExpressionResult;
	using DataResult = Types.DataResult;

	/// <summary>
	/// Evaluate a stored expression by its integer ID
	/// </summary>
	internal class EvaluateStoredExpressionCall : ACallWithResult<Types.EvaluateResult>
	{
		/// <summary>
		/// The call code 16u given to the base constructor picks the remote procedure, so it must
		/// match the server's numbering. Each class in this file uses its own code, from 16u to
		/// 30u.
		/// </summary>
		private int id;
		/// <summary>
		/// Constructor
		/// </summary>
		public EvaluateStoredExpressionCall(ClientImpl clientImpl, int id, IApplicationExceptionFactory exceptionFactory) : base(clientImpl, 16u, exceptionFactory)
		{
			this.id=id;
		}
	
		/// <summary>
		/// Serializer
		/// </summary>
		protected override byte[] Serialize()
		{
			// Each call builds a fresh stream. ToArray copies every written byte, whatever the
			// stream's position.
			MemoryStream stream=new MemoryStream();
			// The int written here is the whole request, so the server must read exactly one int
			// for code 16u.
			PririNix.Serialization.Serialize_int(this.id, stream);
			return stream.ToArray();
		}

		/// <summary>
		/// Deserializer
		/// </summary>
		protected override EvaluateResult Deserialize(MemoryStream stream)
		{
			// The unqualified Serialization resolves to the one in this namespace, which holds
			// readers for the Types results. Plain ints and bools are read through
			// PririNix.Serialization.
			return Serialization.Deserialize_EvaluateResult(stream);
		}
	}

	/// <summary>
	/// Store an expression which may be evaluated many times at wrapping time.
	/// </summary>
	internal class StoreExpressionCall : ACallWithResult<Types.StoreExpressionResult>
	{
		private string expression;
		/// <summary>
		/// Constructor
		/// </summary>
		public StoreExpressionCall(ClientImpl clientImpl, string expression, IApplicationExceptionFactory exceptionFactory) : base(clientImpl, 17u, exceptionFactory)
		{
			// The expression text is sent as given. The reply to code 17u is a
			// StoreExpressionResult rather than a bare ID.
			this.expression=expression;
		}
	
		/// <summary>
		/// Serializer
		/// </summary>
		protected override byte[] Serialize()
		{
			// A fresh stream per call means no bytes from an earlier request leak into this one.
			MemoryStream stream=new MemoryStream();
			PririNix.Serialization.Serialize_string(this.expression, stream);
			return stream.ToArray();
		}

		/// <summary>
		/// Deserializer
		/// </summary>
		protected override StoreExpressionResult Deserialize(MemoryStream stream)
		{
			return Serialization.Deserialize_StoreExpressionResult(stream);
		}
	}

	/// <summary>
	/// Remove a stored expression
	/// </summary>
	internal class DropExpressionCall : ACallWithResult<bool>
	{
		/// <summary>
		/// This is the ID used by code 18u. It is serialized the same way as the ID given to code
		/// 16u.
		/// </summary>
		private int id;
		/// <summary>
		/// Constructor
		/// </summary>
		public DropExpressionCall(ClientImpl clientImpl, int id, IApplicationExceptionFactory exceptionFactory) : base(clientImpl, 18u, exceptionFactory)
		{
			this.id=id;
		}
	
		/// <summary>
		/// Serializer
		/// </summary>
		protected override byte[] Serialize()
		{
			// Same layout as code 16u: a single int ID.
			MemoryStream stream=new MemoryStream();
			PririNix.Serialization.Serialize_int(this.id, stream);
			return stream.ToArray();
		}

		/// <summary>
		/// Deserializer
		/// </summary>
		protected override bool Deserialize(MemoryStream stream)
		{
			// The reply is one bool, read with the PririNix reader.
			return PririNix.Serialization.Deserialize_bool(stream);
		}
	}

	/// <summary>
	/// Get the unique identifier of the active sequence
	/// </summary>
	internal class GetActiveSequenceIdCall : ACallWithResult<int>
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public GetActiveSequenceIdCall(ClientImpl clientImpl, IApplicationExceptionFactory exceptionFactory) : base(clientImpl, 19u, exceptionFactory)
		{
		}
	
		/// <summary>
		/// Serializer
		/// </summary>
		protected override byte[] Serialize()
		{
			// There are no arguments, so the payload is empty. The ID of the active sequence comes
			// back in the reply as one int.
			MemoryStream stream=new MemoryStream();
			return stream.ToArray();
		}

		/// <summary>
		/// Deserializer
		/// </summary>
		protected override int Deserialize(MemoryStream stream)
		{
			// A plain int result is read with the PririNix reader, not the reader local to this
			// namespace.
			return PririNix.Serialization.Deserialize_int(stream);
		}
	}

	/// <summary>
	/// Set the client's active sequence by its ID
	/// </summary>
	internal class SetActiveSequenceIdCall : ACallWithResult<bool>
	{
		/// <summary>
		/// Code 20u takes this ID as its only argument.
		/// </summary>
		private int id;
		/// <summary>
		/// Constructor
		/// </summary>
		public SetActiveSequenceIdCall(ClientImpl clientImpl, int id, IApplicationExceptionFactory exceptionFactory) : base(clientImpl, 20u, exceptionFactory)
		{
			this.id=id;
		}
	
		/// <summary>
		/// Serializer
		/// </summary>
		protected override byte[] Serialize()
		{
			// A single int is written, matching the one-argument request for code 20u.
			MemoryStream stream=new MemoryStream();
			PririNix.Serialization.Serialize_int(this.id, stream);
			return stream.ToArray();
		}

		/// <summary>
		/// Deserializer
		/// </summary>
		protected override bool Deserialize(MemoryStream stream)
		{
			return PririNix.Serialization.Deserialize_bool(stream);
		}
	}

	/// <summary>
	/// Get the ID of the step to start after the given step (or null, or -1 for first step)
	/// </summary>
	internal class GetSequenceStepIdCall : ACallWithResult<int>
	{
		/// <summary>
		/// The field is named runId, but it is written as the only int of the request for code 21u.
		/// </summary>
		private int runId;
		/// <summary>
		/// Constructor
		/// </summary>
		public GetSequenceStepIdCall(ClientImpl clientImpl, int runId, IApplicationExceptionFactory exceptionFactory) : base(clientImpl, 21u, exceptionFactory)
		{
			this.runId=runId;
		}
	
		/// <summary>
		/// Serializer
		/// </summary>
		protected override byte[] Serialize()
		{
			// Exactly one int is written. The reply is also one int.
			MemoryStream stream=new MemoryStream();
			PririNix.Serialization.Serialize_int(this.runId, stream);
			return stream.ToArray();
		}

		/// <summary>
		/// Deserializer
		/// </summary>
		protected override int Deserialize(MemoryStream stream)
		{
			return PririNix.Serialization.Deserialize_int(stream);
		}
	}

	/// <summary>
	/// Get the unique ID of the sequence with the given name, or -1 if unavailable
	/// </summary>
	internal class FindSequenceIdByNameCall : ACallWithResult<int>
	{
		/// <summary>
		/// The name is sent as the only string of the request. The reply is a single int.
		/// </summary>
		private string name;
		/// <summary>
		/// Constructor
		/// </summary>
		public FindSequenceIdByNameCall(ClientImpl clientImpl, string name, IApplicationExceptionFactory exceptionFactory) : base(clientImpl, 22u, exceptionFactory)
		{
			this.name=name;
		}
	
		/// <summary>
		/// Serializer
		/// </summary>
		protected override byte[] Serialize()
		{
			// The string is written with the shared PririNix string writer.
			MemoryStream stream=new MemoryStream();
			PririNix.Serialization.Serialize_string(this.name, stream);
			return stream.ToArray();
		}

		/// <summary>
		/// Deserializer
		/// </summary>
		protected override int Deserialize(MemoryStream stream)
		{
			return PririNix.Serialization.Deserialize_int(stream);
		}
	}

	/// <summary>
	/// Delete a sequence
	/// </summary>
	internal class DeleteSequenceCall : ACallWithResult<bool>
	{
		/// <summary>
		/// Code 23u takes this ID as its only argument. The reply is one bool.
		/// </summary>
		private int id;
		/// <summary>
		/// Constructor
		/// </summary>
		public DeleteSequenceCall(ClientImpl clientImpl, int id, IApplicationExceptionFactory exceptionFactory) : base(clientImpl, 23u, exceptionFactory)
		{
			this.id=id;
		}
	
		/// <summary>
		/// Serializer
		/// </summary>
		protected override byte[] Serialize()
		{
			// Exactly one int is written for this request.
			MemoryStream stream=new MemoryStream();
			PririNix.Serialization.Serialize_int(this.id, stream);
			return stream.ToArray();
		}

		/// <summary>
		/// Deserializer
		/// </summary>
		protected override bool Deserialize(MemoryStream stream)
		{
			return PririNix.Serialization.Deserialize_bool(stream);
		}
	}

	/// <summary>
	/// Get sequence associated data for the given integer key, or json.null if not present
	/// </summary>
	internal class GetSequenceAssociatedDataCall : ACallWithResult<Types.DataResult>
	{
		private int id;
		private int key;
		/// <summary>
		/// Constructor
		/// </summary>
		public GetSequenceAssociatedDataCall(ClientImpl clientImpl, int id, int key, IApplicationExceptionFactory exceptionFactory) : base(clientImpl, 24u, exceptionFactory)
		{
			this.id=id;
			this.key=key;
		}
	
		/// <summary>
		/// Serializer
		/// </summary>
		protected override byte[] Serialize()
		{
			// Field order on the wire is id, then key. Swapping these two writes would still
			// compile, but the server would read the sequence ID as the key.
			MemoryStream stream=new MemoryStream();
			PririNix.Serialization.Serialize_int(this.id, stream);
			// Both ints have the same type, so a wrong order can only be found at runtime.
			PririNix.Serialization.Serialize_int(this.key, stream);
			return stream.ToArray();
		}

		/// <summary>
		/// Deserializer
		/// </summary>
		protected override DataResult Deserialize(MemoryStream stream)
		{
			return Serialization.Deserialize_DataResult(stream);
		}
	}

	/// <summary>
	/// Get sequence associated data for the given integer key, or json.null if not present
	/// </summary>
	internal class GetTemporarySequenceAssociatedDataCall : ACallWithResult<Types.DataResult>
	{
		private int id;
		private int key;
		/// <summary>
		/// Constructor
		/// </summary>
		public GetTemporarySequenceAssociatedDataCall(ClientImpl clientImpl, int id, int key, IApplicationExceptionFactory exceptionFactory) : base(clientImpl, 25u, exceptionFactory)
		{
			this.id=id;
			this.key=key;
		}
	
		/// <summary>
		/// Serializer
		/// </summary>
		protected override byte[] Serialize()
		{
			// This body is byte-for-byte the same as in the committed get above. Only the call
			// code 25u sends it to the temporary store instead, so keep the two codes distinct.
			MemoryStream stream=new MemoryStream();
			PririNix.Serialization.Serialize_int(this.id, stream);
			PririNix.Serialization.Serialize_int(this.key, stream);
			return stream.ToArray();
		}

		/// <summary>
		/// Deserializer
		/// </summary>
		protected override DataResult Deserialize(MemoryStream stream)
		{
			return Serialization.Deserialize_DataResult(stream);
		}
	}

	/// <summary>
	/// Set sequence-associated data (temporary)
	/// </summary>
	internal class SetTemporarySequenceAssociatedDataCall : ACallWithResult<bool>
	{
		private int id;
		private int key;
		private string data;
		/// <summary>
		/// Constructor
		/// </summary>
		public SetTemporarySequenceAssociatedDataCall(ClientImpl clientImpl, int id, int key, string data, IApplicationExceptionFactory exceptionFactory) : base(clientImpl, 26u, exceptionFactory)
		{
			this.id=id;
			this.key=key;
			this.data=data;
		}
	
		/// <summary>
		/// Serializer
		/// </summary>
		protected override byte[] Serialize()
		{
			// The request is laid out as id, key, then data, in that order. The string goes last,
			// after the two ints.
			MemoryStream stream=new MemoryStream();
			PririNix.Serialization.Serialize_int(this.id, stream);
			PririNix.Serialization.Serialize_int(this.key, stream);
			PririNix.Serialization.Serialize_string(this.data, stream);
			return stream.ToArray();
		}

		/// <summary>
		/// Deserializer
		/// </summary>
		protected override bool Deserialize(MemoryStream stream)
		{
			return PririNix.Serialization.Deserialize_bool(stream);
		}
	}

	/// <summary>
	/// Set sequence-associated data (committed)
	/// </summary>
	internal class SetSequenceAssociatedDataCall : ACallWithResult<bool>
	{
		private int id;
		private int key;
		private string data;
		/// <summary>
		/// Constructor
		/// </summary>
		public SetSequenceAssociatedDataCall(ClientImpl clientImpl, int id, int key, string data, IApplicationExceptionFactory exceptionFactory) : base(clientImpl, 27u, exceptionFactory)
		{
			this.id=id;
			this.key=key;
			this.data=data;
		}
	
		/// <summary>
		/// Serializer
		/// </summary>
		protected override byte[] Serialize()
		{
			// This is the same layout as the temporary set. Only the code 27u marks the write as
			// committed rather than temporary.
			MemoryStream stream=new MemoryStream();
			PririNix.Serialization.Serialize_int(this.id, stream);
			PririNix.Serialization.Serialize_int(this.key, stream);
			PririNix.Serialization.Serialize_string(this.data, stream);
			return stream.ToArray();
		}

		/// <summary>
		/// Deserializer
		/// </summary>
		protected override bool Deserialize(MemoryStream stream)
		{
			return PririNix.Serialization.Deserialize_bool(stream);
		}
	}

	/// <summary>
	/// Stop the sequence at a convenient time and inhibit starting new pieces of work.
	/// </summary>
	internal class StopCall : ACall
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public StopCall(ClientImpl clientImpl, IApplicationExceptionFactory exceptionFactory) : base(clientImpl, 28u, exceptionFactory)
		{
		}
	
		/// <summary>
		/// Serializer
		/// </summary>
		protected override byte[] Serialize()
		{
			// An empty request still has to be produced. ToArray returns a zero-length array here,
			// which the base class sends as the payload for code 28u.
			MemoryStream stream=new MemoryStream();
			// StopCall derives from ACall rather than ACallWithResult and has no Deserialize, so
			// no reply value is returned to the caller.
			return stream.ToArray();
		}

	}

	/// <summary>
	/// Get Sequence Splat's configuration schema
	/// </summary>
	internal class GetConfigSchemaCall : ACallWithResult<Types.ConfigSchema>
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public GetConfigSchemaCall(ClientImpl clientImpl, IApplicationExceptionFactory exceptionFactory) : base(clientImpl, 29u, exceptionFactory)
		{
		}
	
		/// <summary>
		/// Serializer
		/// </summary>
		protected override byte[] Serialize()
		{
			// There are no arguments, so the payload for code 29u is empty.
			MemoryStream stream=new MemoryStream();
			return stream.ToArray();
		}

		/// <summary>
		/// Deserializer
		/// </summary>
		protected override ConfigSchema Deserialize(MemoryStream stream)
		{
			// The reply is read with the ConfigSchema reader local to this namespace.
			return Serialization.Deserialize_ConfigSchema(stream);
		}
	}

	/// <summary>
	/// Get log entries from Sequence Splat's structured log
	/// </summary>
	internal class GetLogEntriesCall : ACallWithResult<Types.LogWindow>
	{
		/// <summary>
		/// This value is sent unchanged as one int. Any bound on it is applied by the server, not
		/// here.
		/// </summary>
		private int maxEntryCount;
		/// <summary>
		/// Constructor
		/// </summary>
		public GetLogEntriesCall(ClientImpl clientImpl, int maxEntryCount, IApplicationExceptionFactory exceptionFactory) : base(clientImpl, 30u, exceptionFactory)
		{
			this.maxEntryCount=maxEntryCount;
		}
	
		/// <summary>
		/// Serializer
		/// </summary>
		protected override byte[] Serialize()
		{
			MemoryStream stream=new MemoryStream();
			// A zero or negative count is passed through as is. Nothing here checks the range.
			PririNix.Serialization.Serialize_int(this.maxEntryCount, stream);
			return stream.ToArray();
		}

		/// <summary>
		/// Deserializer
		/// </summary>
		protected override LogWindow Deserialize(MemoryStream stream)
		{
			// The whole reply is read as one LogWindow value.
			return Serialization.Deserialize_LogWindow(stream);
		}
	}

}
