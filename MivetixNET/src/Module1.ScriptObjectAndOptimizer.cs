/*
 * Helpers for a script object and its optimizer that read and write raw memory at fixed byte
 * offsets. One group sizes hash tables from a float load factor, allocates node storage and sets
 * up three-pointer vector storage. The visitation group reads a variant's discriminator, turns
 * negative values into logical indices and sends each statement kind to a Visit overload. Those
 * overloads pass expression fields to alnd and child statement lists to bnww. Iteration helpers
 * step over a contiguous array of 144-byte elements between begin and end pointers, for the wfx
 * and wfy visitor wrappers alike.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

using Mivetix;
using Mivetix.AST;

 
unsafe partial class Module1
{
	/// <summary>
	/// Computes a bucket count for a table holding size elements, using the float load factor
	/// stored at offset 12 of the table, and passes that count to ajzs for the final value.
	/// </summary>
	internal static unsafe uint MinBucketsForSize(boost.unordered.detail.wee* table, uint size)
	{
		// Floor plus one keeps the count strictly above size divided by the factor. For example,
		// size 10 with factor 1.0 gives floor(10) + 1 = 11, and factor 0.5 gives floor(20) + 1 =
		// 21.
		double buckets = Math.Floor((double)size / (double)*(float*)((byte*)table + 12)) + 1d;
		// Saturates at uint.MaxValue, because casting a double at or above 2^32 to uint in an
		// unchecked context does not give a usable result; a zero or tiny factor lands here.
		uint count = buckets >= 4294967295d ? uint.MaxValue : (uint)buckets;
		return ajzs(count);
	}

	/// <summary>
	/// Returns the allocator slot unchanged; nothing is read from source.
	/// </summary>
	internal static unsafe boost.unordered.detail.wel* InitNodeAllocator(boost.unordered.detail.wel* allocator, std.wed* source)
	{
		return allocator;
	}

	/// <summary>
	/// The node pointer is reinterpreted as the stored value, so the value begins at offset 0 of
	/// the node.
	/// </summary>
	internal static unsafe std.hv* GetValue(std.wdl* node)
	{
		return (std.hv*)node;
	}

	/// <summary>
	/// Stores in the table's offset-16 field the element limit that the current bucket count allows
	/// under the load factor.
	/// </summary>
	internal static unsafe void RecalculateMaxLoad(boost.unordered.detail.wee* table)
	{
		uint maxLoad;
		// Computes a limit only when the word at offset 20 is non-zero; otherwise the limit is 0.
		if (*(int*)((byte*)table + 20) != 0)
		{
			// Ceiling of factor times the uint at offset 4. For example, factor 0.75 and 16 gives
			// 12, and factor 1.0 and 16 gives 16.
			double limit = Math.Ceiling((double)*(float*)((byte*)table + 12) * (double)*(uint*)((byte*)table + 4));
			// Clamped the same way as in MinBucketsForSize so a huge product cannot wrap.
			maxLoad = limit >= 4294967295d ? uint.MaxValue : (uint)limit;
		}
		else
		{
			maxLoad = 0u;
		}
		*(uint*)((byte*)table + 16) = maxLoad;
	}

	/// <summary>
	/// Produces an iterator whose node pointer is null; the container argument is not read.
	/// </summary>
	internal static unsafe boost.unordered.iterator_detail.wdk* InitIterator(boost.unordered.iterator_detail.wdk* iterator, boost.unordered.wdm* container)
	{
		*(void**)iterator = null;
		return iterator;
	}

	/// <summary>
	/// Identity pass-through: the argument comes back unchanged, and the same holds for the other
	/// Forward overloads.
	/// </summary>
	internal static unsafe boost.unordered.piecewise_construct_t* Forward(boost.unordered.piecewise_construct_t* value)
	{
		return value;
	}

	internal static unsafe boost.tuples.wef* Forward(boost.tuples.wef* value)
	{
		return value;
	}

	internal static unsafe boost.tuples.xn* Forward(boost.tuples.xn* value)
	{
		return value;
	}

	internal static unsafe std.ux* InitAllocator(std.ux* allocator, std.wed* source)
	{
		return allocator;
	}

	internal static unsafe void DestroyNode(boost.unordered.detail.wdq* node, boost.unordered.detail.wdq* other)
	{
	}

	/// <summary>
	/// Delegates to AllocateNodeStorage with the same arguments.
	/// </summary>
	internal static unsafe boost.unordered.detail.wdq* AllocateNodes(std.wed* allocator, uint count)
	{
		return AllocateNodeStorage(allocator, count);
	}

	/// <summary>
	/// Allocates raw storage for count nodes of 64 bytes each; the allocator argument is not read.
	/// </summary>
	internal static unsafe boost.unordered.detail.wdq* AllocateNodeStorage(std.wed* allocator, uint count)
	{
		// 67108863 is the largest count whose product with 64 still fits in a uint (67108863 * 64
		// = 4294967232), so ajhi is called for any count past that.
		if (count > 67108863u)
		{
			ajhi();
		}
		uint size = count * 64u;
		void* memory;
		// Requests of 4096 bytes or more go to ajqv and smaller non-zero ones to @new. For
		// example, count 64 gives 4096 and takes the first path, while count 63 gives 4032 and
		// takes the second.
		if (size >= 4096u)
		{
			memory = ajqv(size);
		}
		else if (size != 0u)
		{
			memory = @new(size);
		}
		else
		{
			// A zero count allocates nothing and yields a null pointer, which callers must accept.
			memory = null;
		}
		return (boost.unordered.detail.wdq*)memory;
	}

	internal static unsafe std.hv* Forward(std.hv* value)
	{
		return value;
	}

	internal static unsafe boost.gx* Forward(boost.gx* value)
	{
		return value;
	}

	/// <summary>
	/// Byte size that AllocateNodeStorage would request for count nodes, with the same overflow
	/// guard.
	/// </summary>
	internal static uint GetNodeStorageSize(uint count)
	{
		if (count > 67108863u)
		{
			ajhi();
		}
		return count * 64u;
	}

	/// <summary>
	/// The holder's first word is the held pointer; InitNodeHolder writes that same word.
	/// </summary>
	internal static unsafe boost.gx* GetHeldNode(boost.detail.wer* holder)
	{
		return *(boost.gx**)holder;
	}

	internal static unsafe boost.detail.wer* InitNodeHolder(boost.detail.wer* holder, boost.gx* value)
	{
		*(boost.gx**)holder = value;
		return holder;
	}

	/// <summary>
	/// Returns the pointer as given; the tag argument is ignored.
	/// </summary>
	internal static unsafe boost.gx* AddressOf(boost.gx* value, int tag)
	{
		return value;
	}

	internal static unsafe std.hv* GetHeldValue(boost.detail.ajw* holder)
	{
		return *(std.hv**)holder;
	}

	internal static unsafe boost.detail.ajw* InitValueHolder(boost.detail.ajw* holder, std.hv* value)
	{
		*(std.hv**)holder = value;
		return holder;
	}

	internal static unsafe std.hv* AddressOf(std.hv* value, int tag)
	{
		return value;
	}

	/// <summary>
	/// The first tuple element sits at offset 0, so the tuple address is its address.
	/// </summary>
	internal static unsafe std.hv* GetFirst(boost.tuples.weg* tuple)
	{
		return (std.hv*)tuple;
	}

	internal static unsafe boost.tuples.weg* Forward(boost.tuples.weg* value)
	{
		return value;
	}

	internal static unsafe void* @new(uint size, void* _Where, ba.__clr_placement_new_t tag)
	{
		return _Where;
	}

	/// <summary>
	/// The error's line number is the uint at offset 28; the column follows at offset 32.
	/// </summary>
	internal static unsafe uint GetLine(Mivetix.ScriptError* error)
	{
		return *(uint*)((byte*)error + 28);
	}

	internal static unsafe uint GetColumn(Mivetix.ScriptError* error)
	{
		return *(uint*)((byte*)error + 32);
	}

	internal static unsafe void* @new(uint size, void* _Where, bl.__clr_placement_new_t tag)
	{
		return _Where;
	}

	/// <summary>
	/// Returns the address of the tree embedded at offset 24 of the script object, not a copy, so
	/// writes through it change the script.
	/// </summary>
	internal static unsafe Mivetix.AST.ScriptTree* GetTree(Mivetix.ScriptObject* script)
	{
		return (Mivetix.AST.ScriptTree*)((byte*)script + 24);
	}

	/// <summary>
	/// Same address as GetTree; only the intended use differs.
	/// </summary>
	internal static unsafe Mivetix.AST.ScriptTree* GetConstTree(Mivetix.ScriptObject* script)
	{
		return (Mivetix.AST.ScriptTree*)((byte*)script + 24);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsEntryListEmpty(Mivetix.ScriptObject* script)
	{
		// The entry list is a vector at offset 12 whose begin and end pointers sit at offsets 12
		// and 16; equal pointers mean no entries.
		return *(void**)((byte*)script + 12) == *(void**)((byte*)script + 16);
	}

	/// <summary>
	/// Returns the address of that embedded vector, so BuyStorage and the other vector helpers can
	/// act on the script's own list.
	/// </summary>
	internal static unsafe std.bhb* GetEntryList(Mivetix.ScriptObject* script)
	{
		return (std.bhb*)((byte*)script + 12);
	}

	/// <summary>
	/// The first word of the buffer is its storage; zero means nothing was allocated, and aoph is
	/// called only for a non-zero value.
	/// </summary>
	internal static unsafe void FreeStorage(std.wfj* buffer)
	{
		uint storage = *(uint*)buffer;
		if (storage != 0u)
		{
			aoph(storage);
		}
	}

	/// <summary>
	/// Gives an empty vector room for newCapacity elements of 8 bytes each, obtained from bhlx.
	/// </summary>
	internal static unsafe void BuyStorage(std.bhb* vector, uint newCapacity)
	{
		// Begin and last both point at the new block, so the vector has capacity but no elements.
		// The end-of-storage word is 8 * newCapacity bytes later; for example, capacity 4 puts it
		// 32 bytes past begin.
		boost.bkm* storage = bhlx((std.bkl*)vector, newCapacity);
		*(boost.bkm**)vector = storage;
		*(boost.bkm**)((byte*)vector + 4) = storage;
		*(boost.bkm**)((byte*)vector + 8) = (boost.bkm*)((byte*)storage + (int)newCapacity * 8);
	}

	internal static unsafe std.bkl* CopyAllocator(std.bkl* allocator, std.bkl* source)
	{
		return allocator;
	}

	/// <summary>
	/// Zeroes the three pointer words (begin, last, end), giving a vector with no storage; the
	/// allocator argument is not read.
	/// </summary>
	internal static unsafe std.blv* InitVectorStorage(std.blv* storage, std._One_then_variadic_args_t tag, std.bkl* allocator)
	{
		*(int*)storage = 0;
		*(int*)((byte*)storage + 4) = 0;
		*(int*)((byte*)storage + 8) = 0;
		return storage;
	}

	/// <summary>
	/// Passes the vector itself as the allocator argument to bnwr and returns bnwr's result.
	/// </summary>
	internal static unsafe boost.bkm* MoveElements(std.bhb* vector, boost.bkm* first, boost.bkm* last, boost.bkm* destination)
	{
		return bnwr(first, last, destination, (std.bkl*)vector);
	}

	internal static unsafe std.bkl* Forward(std.bkl* value)
	{
		return value;
	}

	internal static unsafe boost.bkm* Forward(boost.bkm* value)
	{
		return value;
	}

	internal static unsafe void* @new(uint size, void* _Where, ci.__clr_placement_new_t tag)
	{
		return _Where;
	}

	/// <summary>
	/// A let statement's only child for the optimizer is the expression at offset 32.
	/// </summary>
	internal static unsafe void Visit(Mivetix.ScriptOptimizationVisitor* optimizer, Mivetix.AST.LetStatement* statement)
	{
		alnd((Mivetix.AST.ExpressionNode*)((byte*)statement + 32));
	}

	/// <summary>
	/// The condition is at offset 8, followed by two statement lists at offsets 56 and 68. The
	/// lists are 12 bytes apart, the width of three pointer words like the vectors above.
	/// </summary>
	internal static unsafe void Visit(Mivetix.ScriptOptimizationVisitor* optimizer, Mivetix.AST.IfStatement* statement)
	{
		alnd((Mivetix.AST.ExpressionNode*)((byte*)statement + 8));
		bnww(optimizer, (std.th*)((byte*)statement + 56));
		bnww(optimizer, (std.th*)((byte*)statement + 68));
	}

	/// <summary>
	/// Two expression fields, at offsets 40 and 88, are passed to alnd, and the body list at offset
	/// 4 is handed to bnww.
	/// </summary>
	internal static unsafe void Visit(Mivetix.ScriptOptimizationVisitor* optimizer, Mivetix.AST.ForStatement* statement)
	{
		alnd((Mivetix.AST.ExpressionNode*)((byte*)statement + 40));
		alnd((Mivetix.AST.ExpressionNode*)((byte*)statement + 88));
		bnww(optimizer, (std.th*)((byte*)statement + 4));
	}

	/// <summary>
	/// This and the DoWhile, WhileWend and Repeat overloads share one layout: condition at offset
	/// 16 and body list at offset 4.
	/// </summary>
	internal static unsafe void Visit(Mivetix.ScriptOptimizationVisitor* optimizer, Mivetix.AST.DoUntilStatement* statement)
	{
		alnd((Mivetix.AST.ExpressionNode*)((byte*)statement + 16));
		bnww(optimizer, (std.th*)((byte*)statement + 4));
	}

	internal static unsafe void Visit(Mivetix.ScriptOptimizationVisitor* optimizer, Mivetix.AST.DoWhileStatement* statement)
	{
		alnd((Mivetix.AST.ExpressionNode*)((byte*)statement + 16));
		bnww(optimizer, (std.th*)((byte*)statement + 4));
	}

	internal static unsafe void Visit(Mivetix.ScriptOptimizationVisitor* optimizer, Mivetix.AST.WhileWendStatement* statement)
	{
		alnd((Mivetix.AST.ExpressionNode*)((byte*)statement + 16));
		bnww(optimizer, (std.th*)((byte*)statement + 4));
	}

	internal static unsafe void Visit(Mivetix.ScriptOptimizationVisitor* optimizer, Mivetix.AST.RepeatStatement* statement)
	{
		alnd((Mivetix.AST.ExpressionNode*)((byte*)statement + 16));
		bnww(optimizer, (std.th*)((byte*)statement + 4));
	}

	/// <summary>
	/// Continue and exit statements have no children, so there is nothing to visit.
	/// </summary>
	internal static unsafe void Visit(Mivetix.ScriptOptimizationVisitor* optimizer, Mivetix.AST.ContinueStatement* statement)
	{
	}

	internal static unsafe void Visit(Mivetix.ScriptOptimizationVisitor* optimizer, Mivetix.AST.ExitStatement* statement)
	{
	}

	internal static unsafe void VisitExpression(Mivetix.AST.ExpressionNode* expression)
	{
	}

	/// <summary>
	/// Returns null, so callers can use only its static type, not its value; the same holds for the
	/// next three methods.
	/// </summary>
	internal static unsafe boost.wfr* IsRvalue(std.th* container, int tag)
	{
		return null;
	}

	internal static unsafe boost.mpl.wfs* CombineRvalueFlags(boost.wfr* flag, boost.mpl.tq* other)
	{
		return null;
	}

	/// <summary>
	/// Stores the container pointer in the holder's first word; the tag argument is not read.
	/// </summary>
	internal static unsafe boost.foreach_detail_.wft* InitContainerHolder(boost.foreach_detail_.wft* holder, std.th* container, boost.mpl.gy* tag)
	{
		*(std.th**)holder = container;
		return holder;
	}

	internal static unsafe boost.wfu* EncodeContainerType(std.th* container)
	{
		return null;
	}

	internal static unsafe boost.foreach_detail_.wfv* EncodeConstContainerType(std.th* container, boost.apx* tag)
	{
		return null;
	}

	/// <summary>
	/// Iteration is finished when the current element pointer equals the end pointer; the type
	/// argument is not read.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsDone(boost.foreach_detail_.auto_any_base* current, boost.foreach_detail_.auto_any_base* end, boost.foreach_detail_.wfv* type)
	{
		return *(void**)current == *(void**)end;
	}

	/// <summary>
	/// Moves to the next element by adding 144 bytes. Increment must use the same stride, or
	/// iteration would never meet the end pointer exactly.
	/// </summary>
	internal static unsafe void MoveNext(boost.foreach_detail_.auto_any_base* current, boost.foreach_detail_.wfv* type)
	{
		*(byte**)current += 144;
	}

	/// <summary>
	/// The current pointer itself is the element's address; nothing is copied.
	/// </summary>
	internal static unsafe boost.sx* GetCurrent(boost.foreach_detail_.auto_any_base* current, boost.foreach_detail_.wfv* type)
	{
		return *(boost.sx**)current;
	}

	internal static unsafe std.sbt* Increment(std.sbt* iterator)
	{
		*(byte**)iterator += 144;
		return iterator;
	}

	internal static unsafe boost.sx* Dereference(std.sbt* iterator)
	{
		return *(boost.sx**)iterator;
	}

	/// <summary>
	/// Takes the container pointer from where the caller keeps it, rather than the container's
	/// address.
	/// </summary>
	internal static unsafe boost.foreach_detail_.wft* InitContainerHolder(boost.foreach_detail_.wft* holder, std.th** container)
	{
		*(std.th**)holder = *container;
		return holder;
	}

	internal static unsafe std.th* Forward(std.th* value)
	{
		return value;
	}

	internal static unsafe std.th** GetContainer(boost.foreach_detail_.auto_any_base* holder)
	{
		return (std.th**)holder;
	}

	/// <summary>
	/// Begin is the container's first word and end its second, at offset 4. For example, begin B
	/// and end B + 288 cover two 144-byte elements.
	/// </summary>
	internal static unsafe std.sbt* InitBegin(std.sbt* iterator, std.th* container)
	{
		*(void**)iterator = *(void**)container;
		return iterator;
	}

	internal static unsafe std.sbt* InitEnd(std.sbt* iterator, std.th* container)
	{
		*(void**)iterator = *(void**)((byte*)container + 4);
		return iterator;
	}

	internal static unsafe std.sbt* GetIterator(boost.foreach_detail_.auto_any_base* holder)
	{
		return (std.sbt*)holder;
	}

	/// <summary>
	/// The wrapper holds only the visitor pointer in its first word; the VisitationImpl overloads
	/// read it back from there.
	/// </summary>
	internal static unsafe boost.detail.variant.wfx* InitVisitorWrapper(boost.detail.variant.wfx* wrapper, Mivetix.ScriptOptimizationVisitor* visitor)
	{
		*(Mivetix.ScriptOptimizationVisitor**)wrapper = visitor;
		return wrapper;
	}

	internal static unsafe boost.detail.variant.wfy* InitVisitorWrapper(boost.detail.variant.wfy* wrapper, Mivetix.ScriptOptimizationVisitor* visitor)
	{
		*(Mivetix.ScriptOptimizationVisitor**)wrapper = visitor;
		return wrapper;
	}

	internal static unsafe std.th* GetHeldContainer(boost.detail.wfz* holder)
	{
		return *(std.th**)holder;
	}

	internal static unsafe boost.detail.wfz* InitContainerPointer(boost.detail.wfz* holder, std.th* value)
	{
		*(std.th**)holder = value;
		return holder;
	}

	internal static unsafe std.th* AddressOf(std.th* value, int tag)
	{
		return value;
	}

	internal static unsafe std.sbt* InitConstBegin(std.sbt* iterator, std.th* container)
	{
		*(void**)iterator = *(void**)container;
		return iterator;
	}

	internal static unsafe std.sbt* InitConstEnd(std.sbt* iterator, std.th* container)
	{
		*(void**)iterator = *(void**)((byte*)container + 4);
		return iterator;
	}

	/// <summary>
	/// The variant keeps its discriminator at offset 0 and its content at offset 8.
	/// </summary>
	internal static unsafe void ApplyVisitor(boost.sx* variant, boost.detail.variant.wfy* visitor)
	{
		int which = *(int*)variant;
		// A negative discriminator marks content held through a pointer stored in the variant; -1
		// - which recovers the index, so -3 maps to 2 while 4 stays 4.
		int logicalWhich = which < 0 ? -1 - which : which;
		VisitationImpl(which, logicalWhich, visitor, (byte*)variant + 8, default(boost.mpl.gy), default(boost.sx.has_fallback_type_), null, null);
	}

	internal static unsafe void ApplyVisitor(boost.sx* variant, boost.detail.variant.wfx* visitor)
	{
		int which = *(int*)variant;
		int logicalWhich = which < 0 ? -1 - which : which;
		VisitationImpl(which, logicalWhich, visitor, (byte*)variant + 8, default(boost.mpl.gy), default(boost.sx.has_fallback_type_), null, null);
	}

	internal static unsafe std.sbt* CopyBegin(std.th* container, std.sbt* iterator)
	{
		*(void**)iterator = *(void**)container;
		return iterator;
	}

	/// <summary>
	/// Convenience overload that fills in the tag arguments and forwards to the full overload.
	/// </summary>
	internal static unsafe void VisitationImpl(int internal_which, int logical_which, boost.detail.variant.wfy* visitor, void* storage)
	{
		VisitationImpl(internal_which, logical_which, visitor, storage, default(boost.mpl.gy), default(boost.sx.has_fallback_type_), null, null);
	}

	internal static unsafe void VisitationImpl(int internal_which, int logical_which, boost.detail.variant.wfx* visitor, void* storage)
	{
		VisitationImpl(internal_which, logical_which, visitor, storage, default(boost.mpl.gy), default(boost.sx.has_fallback_type_), null, null);
	}

	/// <summary>
	/// Dispatches on logical_which over eleven alternatives, in the same order as the
	/// VisitAlternative overloads: tool call, let, if, call, for, the four loop kinds, continue and
	/// exit.
	/// </summary>
	internal static unsafe void VisitationImpl(int internal_which, int logical_which, boost.detail.variant.wfy* visitor, void* storage, boost.mpl.gy step, boost.sx.has_fallback_type_ no_backup_flag, boost.mpl.mr* types, boost.detail.variant.vd* end)
	{
		// For a negative internal_which, the storage holds a pointer to the content, so one more
		// dereference is needed.
		void* content = internal_which >= 0 ? storage : *(void**)storage;
		switch (logical_which)
		{
			case 0:
				bnwv(*(Mivetix.ScriptOptimizationVisitor**)visitor, (Mivetix.AST.ToolCallStatement*)storage);
				break;
			case 1:
				alnd((Mivetix.AST.ExpressionNode*)((byte*)content + 32));
				break;
			case 2:
				// If statements go to bnzf here; the wfx overload uses bnzq instead.
				bnzf(internal_which, visitor, storage, null, default(boost.mpl.gy));
				break;
			case 3:
				bnwv(*(Mivetix.ScriptOptimizationVisitor**)visitor, (Mivetix.AST.CallStatement*)storage);
				break;
			case 4:
				// For statements go to bnzh here; the wfx overload uses bnzs instead.
				bnzh(internal_which, visitor, storage, null, default(boost.mpl.gy));
				break;
			case 5:
				Visit(*(Mivetix.ScriptOptimizationVisitor**)visitor, (Mivetix.AST.DoUntilStatement*)content);
				break;
			case 6:
				Visit(*(Mivetix.ScriptOptimizationVisitor**)visitor, (Mivetix.AST.DoWhileStatement*)content);
				break;
			case 7:
				Visit(*(Mivetix.ScriptOptimizationVisitor**)visitor, (Mivetix.AST.WhileWendStatement*)content);
				break;
			case 8:
				Visit(*(Mivetix.ScriptOptimizationVisitor**)visitor, (Mivetix.AST.RepeatStatement*)content);
				break;
			// Continue and exit carry nothing to visit.
			case 9:
			case 10:
				break;
			// Any index outside 0 to 10 reaches ajjn.
			default:
				ajjn();
				break;
		}
	}

	/// <summary>
	/// Same dispatch as the wfy overload above, except that the if and for cases go to bnzq and
	/// bnzs.
	/// </summary>
	internal static unsafe void VisitationImpl(int internal_which, int logical_which, boost.detail.variant.wfx* visitor, void* storage, boost.mpl.gy step, boost.sx.has_fallback_type_ no_backup_flag, boost.mpl.mr* types, boost.detail.variant.vd* end)
	{
		void* content = internal_which >= 0 ? storage : *(void**)storage;
		switch (logical_which)
		{
			case 0:
				bnwv(*(Mivetix.ScriptOptimizationVisitor**)visitor, (Mivetix.AST.ToolCallStatement*)storage);
				break;
			case 1:
				alnd((Mivetix.AST.ExpressionNode*)((byte*)content + 32));
				break;
			case 2:
				bnzq(internal_which, visitor, storage, null, default(boost.mpl.gy));
				break;
			case 3:
				bnwv(*(Mivetix.ScriptOptimizationVisitor**)visitor, (Mivetix.AST.CallStatement*)storage);
				break;
			case 4:
				bnzs(internal_which, visitor, storage, null, default(boost.mpl.gy));
				break;
			case 5:
				Visit(*(Mivetix.ScriptOptimizationVisitor**)visitor, (Mivetix.AST.DoUntilStatement*)content);
				break;
			case 6:
				Visit(*(Mivetix.ScriptOptimizationVisitor**)visitor, (Mivetix.AST.DoWhileStatement*)content);
				break;
			case 7:
				Visit(*(Mivetix.ScriptOptimizationVisitor**)visitor, (Mivetix.AST.WhileWendStatement*)content);
				break;
			case 8:
				Visit(*(Mivetix.ScriptOptimizationVisitor**)visitor, (Mivetix.AST.RepeatStatement*)content);
				break;
			case 9:
			case 10:
				break;
			default:
				ajjn();
				break;
		}
	}

	/// <summary>
	/// Each VisitAlternative handles one alternative type and does the same work as the matching
	/// case of the wfy VisitationImpl switch.
	/// </summary>
	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.ToolCallStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
		bnwv(*(Mivetix.ScriptOptimizationVisitor**)visitor, (Mivetix.AST.ToolCallStatement*)storage);
	}

	/// <summary>
	/// Resolves the content through the pointer when internal_which is negative, then passes the
	/// let expression at offset 32 to alnd.
	/// </summary>
	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.LetStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
		void* content = internal_which >= 0 ? storage : *(void**)storage;
		alnd((Mivetix.AST.ExpressionNode*)((byte*)content + 32));
	}

	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.IfStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
		bnzf(internal_which, visitor, storage, t, default(boost.mpl.gy));
	}

	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.CallStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
		bnwv(*(Mivetix.ScriptOptimizationVisitor**)visitor, (Mivetix.AST.CallStatement*)storage);
	}

	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.ForStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
		bnzh(internal_which, visitor, storage, t, default(boost.mpl.gy));
	}

	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.DoUntilStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
		// Negative internal_which means the storage holds a pointer to the statement rather than
		// the statement itself.
		Mivetix.AST.DoUntilStatement* statement = internal_which >= 0 ? (Mivetix.AST.DoUntilStatement*)storage : *(Mivetix.AST.DoUntilStatement**)storage;
		Visit(*(Mivetix.ScriptOptimizationVisitor**)visitor, statement);
	}

	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.DoWhileStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
		Mivetix.AST.DoWhileStatement* statement = internal_which >= 0 ? (Mivetix.AST.DoWhileStatement*)storage : *(Mivetix.AST.DoWhileStatement**)storage;
		Visit(*(Mivetix.ScriptOptimizationVisitor**)visitor, statement);
	}

	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.WhileWendStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
		Mivetix.AST.WhileWendStatement* statement = internal_which >= 0 ? (Mivetix.AST.WhileWendStatement*)storage : *(Mivetix.AST.WhileWendStatement**)storage;
		Visit(*(Mivetix.ScriptOptimizationVisitor**)visitor, statement);
	}

	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.RepeatStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
		Mivetix.AST.RepeatStatement* statement = internal_which >= 0 ? (Mivetix.AST.RepeatStatement*)storage : *(Mivetix.AST.RepeatStatement**)storage;
		Visit(*(Mivetix.ScriptOptimizationVisitor**)visitor, statement);
	}

	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.ContinueStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
	}

	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.ExitStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
	}

	/// <summary>
	/// The apply_visitor_unrolled alternative reaches ajjn, like the switch's default case.
	/// </summary>
	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfy* visitor, void* storage, boost.detail.variant.apply_visitor_unrolled* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
		ajjn();
	}

	/// <summary>
	/// This step overload reaches ajjn without examining its arguments.
	/// </summary>
	internal static unsafe void VisitationImpl(int internal_which, int logical_which, boost.detail.variant.wfy* visitor, void* storage, boost.mpl.hb step, boost.sx.has_fallback_type_ no_backup_flag, boost.mpl.nh* types, boost.detail.variant.ni* end)
	{
		ajjn();
	}

	/// <summary>
	/// The wfx overloads mirror the wfy set, with If and For routed to bnzq and bnzs.
	/// </summary>
	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.ToolCallStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
		bnwv(*(Mivetix.ScriptOptimizationVisitor**)visitor, (Mivetix.AST.ToolCallStatement*)storage);
	}

	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.LetStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
		void* content = internal_which >= 0 ? storage : *(void**)storage;
		alnd((Mivetix.AST.ExpressionNode*)((byte*)content + 32));
	}

	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.IfStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
		bnzq(internal_which, visitor, storage, t, default(boost.mpl.gy));
	}

	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.CallStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
		bnwv(*(Mivetix.ScriptOptimizationVisitor**)visitor, (Mivetix.AST.CallStatement*)storage);
	}

	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.ForStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
		bnzs(internal_which, visitor, storage, t, default(boost.mpl.gy));
	}

	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.DoUntilStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
		// Same pointer-or-inline resolution as the wfy overloads before calling Visit.
		Mivetix.AST.DoUntilStatement* statement = internal_which >= 0 ? (Mivetix.AST.DoUntilStatement*)storage : *(Mivetix.AST.DoUntilStatement**)storage;
		Visit(*(Mivetix.ScriptOptimizationVisitor**)visitor, statement);
	}

	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.DoWhileStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
		Mivetix.AST.DoWhileStatement* statement = internal_which >= 0 ? (Mivetix.AST.DoWhileStatement*)storage : *(Mivetix.AST.DoWhileStatement**)storage;
		Visit(*(Mivetix.ScriptOptimizationVisitor**)visitor, statement);
	}

	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.WhileWendStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
		Mivetix.AST.WhileWendStatement* statement = internal_which >= 0 ? (Mivetix.AST.WhileWendStatement*)storage : *(Mivetix.AST.WhileWendStatement**)storage;
		Visit(*(Mivetix.ScriptOptimizationVisitor**)visitor, statement);
	}

	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.RepeatStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
		Mivetix.AST.RepeatStatement* statement = internal_which >= 0 ? (Mivetix.AST.RepeatStatement*)storage : *(Mivetix.AST.RepeatStatement**)storage;
		Visit(*(Mivetix.ScriptOptimizationVisitor**)visitor, statement);
	}

	/// <summary>
	/// Continue and exit alternatives do nothing, matching cases 9 and 10.
	/// </summary>
	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.ContinueStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
	}

	internal static unsafe void VisitAlternative(int internal_which, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.ExitStatement* t, boost.sx.has_fallback_type_ fallback, int rank)
	{
	}
}
