/*
 * Low-level helpers that mostly read and write 32-bit fields at fixed byte offsets through pointer
 * casts. Destroy routines release what a one-word holder points to, and some of them also free the
 * holder when bit 0 of a flags word is set. String helpers find text either inline or through a
 * stored pointer, chosen by the word at offset 20. Hash-table helpers share one layout: a count
 * word at offset 4, a float factor at 12, a limit at 16 and a slot array pointer at 20. Iterator
 * helpers step through arrays in strides of 4, 72 or 144 bytes. Variant helpers map a possibly
 * negative discriminator to its logical index.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
	internal unsafe static void do_variant_destroy(boost.detail.variant.destroyer* a, double* operand, int unused)
	{
	}

	/// <summary>
	/// Releases what the holder's first word points to through destroy_nj_pointee. The 4-byte
	/// holder itself is freed only when bit 0 of flags is set; with flags 0 it stays allocated for
	/// the caller. The holder address is returned in both cases.
	/// </summary>
	internal unsafe static void* operator_delete__yf(boost.nj* a, uint flags)
	{
		destroy_nj_pointee(*(int*)a);
		if ((flags & 0x1) != 0)
		{
			delete((void*)a, 4u);
		}
		return (void*)a;
	}

	/// <summary>
	/// Same pattern as operator_delete__yf, except that the pointee is deleted only when the stored
	/// pointer is non-null. An empty holder with flags 1 therefore just frees its own 4 bytes.
	/// </summary>
	internal unsafe static void* operator_delete__zf(boost.nk* a, uint flags)
	{
		Mivetix.AST.ToolCallExpressionContent* content = (Mivetix.AST.ToolCallExpressionContent*)*(int*)a;
		if (content != null)
		{
			delete_tool_call_expression(content, 1u);
		}
		if ((flags & 0x1) != 0)
		{
			delete((void*)a, 4u);
		}
		return (void*)a;
	}

	/// <summary>
	/// Same shape as operator_delete__yf, with destroy_nl_pointee releasing the stored word.
	/// </summary>
	internal unsafe static void* operator_delete__ag(boost.nl* a, uint flags)
	{
		destroy_nl_pointee(*(int*)a);
		if ((flags & 0x1) != 0)
		{
			delete((void*)a, 4u);
		}
		return (void*)a;
	}

	/// <summary>
	/// Passes the stored pointer to do_container_function_table_destroy__dg, which skips null, and
	/// then frees the holder if bit 0 of flags is set.
	/// </summary>
	internal unsafe static void* operator_delete__bg(boost.nm* a, uint flags)
	{
		do_container_function_table_destroy__dg((Mivetix.AST.BinaryOpExpression*)*(int*)a);
		if ((flags & 0x1) != 0)
		{
			delete((void*)a, 4u);
		}
		return (void*)a;
	}

	/// <summary>
	/// Destroys only the pointee. Unlike operator_delete__yf, the 4-byte holder is never freed
	/// here.
	/// </summary>
	internal unsafe static void do_container_function_table_destroy__yf(boost.nj* a)
	{
		destroy_nj_pointee(*(int*)a);
	}

	/// <summary>
	/// Same as operator_delete__zf without the holder release: a null stored pointer does nothing.
	/// </summary>
	internal unsafe static void do_container_function_table_destroy__zf(boost.nk* a)
	{
		Mivetix.AST.ToolCallExpressionContent* content = (Mivetix.AST.ToolCallExpressionContent*)*(int*)a;
		if (content != null)
		{
			delete_tool_call_expression(content, 1u);
		}
	}

	internal unsafe static void do_container_function_table_destroy__ag(boost.nl* a)
	{
		destroy_nl_pointee(*(int*)a);
	}

	internal unsafe static void do_container_function_table_destroy__bg(boost.nm* a)
	{
		do_container_function_table_destroy__dg((Mivetix.AST.BinaryOpExpression*)*(int*)a);
	}

	internal unsafe static void do_container_function_table_destroy__cg(Mivetix.AST.ToolCallExpressionContent* x)
	{
		if (x != null)
		{
			delete_tool_call_expression(x, 1u);
		}
	}

	/// <summary>
	/// Runs destroy_binary_op_expression and then frees the 72-byte block. A null pointer skips
	/// both steps.
	/// </summary>
	internal unsafe static void do_container_function_table_destroy__dg(Mivetix.AST.BinaryOpExpression* x)
	{
		if (x != null)
		{
			destroy_binary_op_expression(x);
			delete((void*)x, 72u);
		}
	}

	/// <summary>
	/// Unlike do_container_function_table_destroy__dg there is no null check, so _Ptr must point at
	/// a live object. Bit 0 of _Count decides whether its 72 bytes are freed after destruction.
	/// </summary>
	internal unsafe static void* operator_delete__fg(Mivetix.AST.BinaryOpExpression* _Ptr, uint _Count)
	{
		destroy_binary_op_expression(_Ptr);
		if ((_Count & 0x1) != 0)
		{
			delete((void*)_Ptr, 72u);
		}
		return (void*)_Ptr;
	}

	/// <summary>
	/// Reads the word at offset 4 and passes it on only when it is non-zero. A holder whose second
	/// word is zero releases nothing.
	/// </summary>
	internal unsafe static void do_container_function_table_destroy__ig(boost.nn* a)
	{
		uint storage = (uint)(*(int*)((nint)a + 4));
		if (storage != 0u)
		{
			do_container_function_table_destroy_four_elements(storage);
		}
	}

	internal unsafe static void do_linear_deallocation__yf(std.no* a)
	{
		destroy_no_contents(a);
	}

	internal unsafe static void do_linear_deallocation__zf(std.np* a)
	{
		destroy_np_contents(a);
	}

	/// <summary>
	/// Reinterprets the address without any offset, so the returned view starts at the same byte as
	/// a. The overloads below do the same.
	/// </summary>
	internal unsafe static std.nq* get_second_allocated_storage(std.no* a)
	{
		return (std.nq*)a;
	}

	/// <summary>
	/// Destroys each 72-byte element in the half-open range [_First, _Last) without freeing the
	/// block; equal pointers destroy nothing. The distance must be a whole multiple of 72,
	/// otherwise the loop never meets _Last.
	/// </summary>
	internal unsafe static void do_linear_deallocation__ag(std.no* a, Mivetix.AST.BinaryExpressionElem* _First, Mivetix.AST.BinaryExpressionElem* _Last)
	{
		for (Mivetix.AST.BinaryExpressionElem* i = _First; i != _Last; i = (Mivetix.AST.BinaryExpressionElem*)((nint)i + 72))
		{
			destroy_binary_expression_elem(i, 0u);
		}
	}

	internal unsafe static std.nr* get_second_allocated_storage(std.np* a)
	{
		return (std.nr*)a;
	}

	internal unsafe static std.nq* get_second_allocated_storage(std.ns* a)
	{
		return (std.nq*)a;
	}

	internal unsafe static std.nr* get_second_allocated_storage(std.nt* a)
	{
		return (std.nr*)a;
	}

	/// <summary>
	/// Same 72-byte walk as do_linear_deallocation__ag, advancing _First in place.
	/// </summary>
	internal unsafe static void do_linear_deallocation__bg(Mivetix.AST.BinaryExpressionElem* _First, Mivetix.AST.BinaryExpressionElem* _Last, std.nq* _Al)
	{
		for (; _First != _Last; _First = (Mivetix.AST.BinaryExpressionElem*)((nint)_First + 72))
		{
			destroy_binary_expression_elem(_First, 0u);
		}
	}

	internal unsafe static Mivetix.AST.BinaryExpressionElem* allocate(Mivetix.AST.BinaryExpressionElem* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Destroys the single element at _Ptr and leaves its memory allocated.
	/// </summary>
	internal unsafe static void do_linear_deallocation__cg(std.nq* _Alproxy, Mivetix.AST.BinaryExpressionElem* _Ptr)
	{
		destroy_binary_expression_elem(_Ptr, 0u);
	}

	internal unsafe static Mivetix.AST.ExpressionNode* allocate(Mivetix.AST.ExpressionNode* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Placement form: returns _Where as it is and allocates nothing, so the caller must already
	/// own size bytes there.
	/// </summary>
	internal unsafe static void* operator_new(uint size, void* _Where, dg.__clr_placement_new_t placement)
	{
		return _Where;
	}

	internal static uint _Unfancy()
	{
		return uint.MaxValue;
	}

	internal unsafe static void _Inc(std._Iterator_base0* a, void* unused)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool operator_bool(boost.foreach_detail_.auto_any_base* a)
	{
		return false;
	}

	/// <summary>
	/// Clears the byte at b as well as returning false, so the flag also reads false after the
	/// call.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool operator_bool(bool* b)
	{
		*(sbyte*)b = 0;
		return false;
	}

	/// <summary>
	/// Zeroes the slot's first word; walks such as rehash_impl treat a zero first word as the end.
	/// </summary>
	internal unsafe static boost.unordered.detail.ptr_bucket* call_implicit_default_constructor(boost.unordered.detail.ptr_bucket* a)
	{
		*(int*)a = 0;
		return a;
	}

	internal unsafe static boost.unordered.detail.ptr_bucket* call_implicit_copy_constructor(boost.unordered.detail.ptr_bucket* a)
	{
		return a;
	}

	/// <summary>
	/// Converts to uint with saturation at the top. For example, 3.7 becomes 3 and 5e9 becomes
	/// uint.MaxValue.
	/// </summary>
	internal static uint double_to_size_t(double f)
	{
		int result;
		// 4294967295 equals uint.MaxValue. Any value at or above it becomes all bits set through
		// -1 instead of wrapping.
		if (f >= 4.294967295E+09)
		{
			result = -1;
		}
		else
		{
			result = (int)(uint)f;
		}
		return (uint)result;
	}

	/// <summary>
	/// Sign-extends the byte, so -1 becomes 4294967295 while 65 stays 65. _Convert_size_t behaves
	/// the same.
	/// </summary>
	internal unsafe static uint char_to_value_type(boost.sy* a, sbyte v)
	{
		return (uint)v;
	}

	internal unsafe static uint cal_hash(boost.ta* a, std.hv* v)
	{
		return call_hash_function(v);
	}

	/// <summary>
	/// The visitor keeps only the pointer to calls in its first word, so calls must outlive the
	/// visitor.
	/// </summary>
	internal unsafe static Mivetix.dg.CallEnumeratorVisitor* call_constructor(Mivetix.dg.CallEnumeratorVisitor* a, boost.unordered.tb* calls)
	{
		*(int*)a = (int)calls;
		return a;
	}

	internal unsafe static void do_call_visitor__yf(Mivetix.dg.CallEnumeratorVisitor* a, Mivetix.AST.ToolCallExpressionContent* node)
	{
		visit_tool_call_expression(a, node);
	}

	internal unsafe static void do_call_visitor__zf(Mivetix.dg.CallEnumeratorVisitor* a, Mivetix.AST.ToolCallStatement* node)
	{
		visit_tool_call_statement(a, node);
	}

	/// <summary>
	/// A value of 16 or more in the word at offset 20 selects the pointer stored in the first word.
	/// Below 16, the text starts at a itself. For example, word 15 returns a, and word 31 returns
	/// *(int*)a.
	/// </summary>
	internal unsafe static sbyte* get_c_str(std.hv* a)
	{
		sbyte* text = (sbyte*)a;
		int isLong;
		if (16u <= (uint)(*(int*)((nint)a + 20)))
		{
			isLong = 1;
		}
		else
		{
			isLong = 0;
		}
		if ((byte)isLong != 0)
		{
			text = (sbyte*)*(int*)a;
		}
		return text;
	}

	/// <summary>
	/// Locates _Right's text the same way as get_c_str. It then copies the length stored at offset
	/// 16 through the pointer-and-length overload of _Copy_from.
	/// </summary>
	internal unsafe static std.hv* _Copy_from(std.hv* a, std.hv* _Right)
	{
		sbyte* _First = (sbyte*)_Right;
		int isLong;
		if (16u <= (uint)(*(int*)((nint)_Right + 20)))
		{
			isLong = 1;
		}
		else
		{
			isLong = 0;
		}
		if ((byte)isLong != 0)
		{
			_First = (sbyte*)*(int*)_Right;
		}
		return _Copy_from(a, _First, (uint)(*(int*)((nint)_Right + 16)));
	}

	/// <summary>
	/// The length lives at offset 16, next to the capacity test word at 20.
	/// </summary>
	internal unsafe static uint size(std.hv* a)
	{
		return (uint)(*(int*)((nint)a + 16));
	}

	internal unsafe static sbyte* _Unfancy(std.kv* a)
	{
		sbyte* text = (sbyte*)a;
		int isLong;
		if (16u <= (uint)(*(int*)((nint)a + 20)))
		{
			isLong = 1;
		}
		else
		{
			isLong = 0;
		}
		if ((byte)isLong != 0)
		{
			text = (sbyte*)*(int*)a;
		}
		return text;
	}

	/// <summary>
	/// Counts bytes up to the first zero byte, excluding that zero. For example, "abc" gives 3.
	/// </summary>
	internal unsafe static uint _Traits_length(sbyte* _First)
	{
		sbyte* end = _First;
		// An empty string (first byte zero) skips the loop and yields 0.
		if (*_First != '\0')
		{
			do
			{
				end = end + 1;
			}
			while (*end != '\0');
		}
		return (uint)(int)((nint)end - (nint)_First);
	}

	/// <summary>
	/// memmove keeps the copy correct even when the two ranges overlap.
	/// </summary>
	internal unsafe static sbyte* _Traits_copy(sbyte* _First1, sbyte* _First2, uint _Count)
	{
		memmove((void*)_First1, (void*)_First2, _Count);
		return _First1;
	}

	internal static uint _Convert_size_t(sbyte v)
	{
		return (uint)v;
	}

	internal unsafe static std.hv* move(std.hv* _Arg)
	{
		return _Arg;
	}

	internal static uint _String_constant(uint _Len)
	{
		return _Len;
	}

	internal unsafe static Mivetix.Detail.tf* make_TryAssignmentToString(Mivetix.Detail.tf* a, Mivetix.dg.CallEnumeratorVisitor* operation)
	{
		*(int*)a = (int)operation;
		return a;
	}

	/// <summary>
	/// Writes begin + length (the word at offset 16) into b. For inline text of length 5, b
	/// receives a + 5.
	/// </summary>
	internal unsafe static std.gc* get_string_end(std.hv* a, std.gc* b)
	{
		sbyte* text = (sbyte*)a;
		int isLong;
		if (16u <= (uint)(*(int*)((nint)a + 20)))
		{
			isLong = 1;
		}
		else
		{
			isLong = 0;
		}
		if ((byte)isLong != 0)
		{
			text = (sbyte*)*(int*)a;
		}
		*(int*)b = (int)(*(int*)((nint)a + 16) + (nint)text);
		return b;
	}

	/// <summary>
	/// Writes the text start, found by the same capacity test as get_c_str, into b.
	/// </summary>
	internal unsafe static std.gc* get_string_begin(std.hv* a, std.gc* b)
	{
		sbyte* text = (sbyte*)a;
		int isLong;
		if (16u <= (uint)(*(int*)((nint)a + 20)))
		{
			isLong = 1;
		}
		else
		{
			isLong = 0;
		}
		if ((byte)isLong != 0)
		{
			text = (sbyte*)*(int*)a;
		}
		*(int*)b = (int)text;
		return b;
	}

	/// <summary>
	/// Compares _Count bytes as unsigned values and returns -1, 0 or 1 at the first difference;
	/// _Count 0 returns 0. For example, "abd" against "abc" with count 3 differs at index 2 and
	/// returns 1.
	/// </summary>
	internal unsafe static int _Traits_compare(sbyte* _First1, sbyte* _First2, uint _Count)
	{
		int result = 0;
		if (_Count != 0u)
		{
			uint remaining = _Count;
			sbyte* right = _First2;
			byte leftChar = *(byte*)_First1;
			byte rightChar = *(byte*)_First2;
			// Keeps the byte distance between the two inputs, so only right needs advancing; each
			// left byte is read at right + distance.
			int distance = (int)((nint)_First1 - (nint)_First2);
			while (true)
			{
				if (leftChar < rightChar)
				{
					result = -1;
					break;
				}
				if (leftChar > rightChar)
				{
					result = 1;
					break;
				}
				// Stops once the last byte pair compares equal, leaving the result at 0.
				if (remaining == 1u)
				{
					break;
				}
				remaining--;
				right = right + 1;
				leftChar = *(byte*)(distance + (nint)right);
				rightChar = *(byte*)right;
			}
		}
		return result;
	}

	internal unsafe static std.gc* sentry_base_begin(std.gc* a, sbyte* _Parg, std._Container_base0* _Pstring)
	{
		*(int*)a = (int)_Parg;
		return a;
	}

	/// <summary>
	/// Binary search for the first element not less than *_Val in an ascending array of 4-byte
	/// values. It returns _Last when every element is smaller.
	/// </summary>
	internal unsafe static uint* call_const_iterator_find(uint* _First, uint* _Last, uint* _Val, std.su _Pred)
	{
		uint* position = _First;
		// Divides the byte distance by 4 to get an element count; a 16-byte range holds 4
		// elements.
		int count = (int)((nint)_Last - (nint)_First >> 2);
		if (0 < count)
		{
			uint value = *_Val;
			do
			{
				int half = count / 2;
				uint* middle = (uint*)((nint)half * 4 + (nint)position);
				if (*middle < value)
				{
					position = (uint*)((nint)middle + 4);
					// Drops middle and everything before it, so the new count is count - half - 1.
					count = -1 - half + count;
				}
				else
				{
					count = half;
				}
			}
			while (0 < count);
		}
		// Example with array [1,3,5,7] and value 5: half 2 lands on 5, so count becomes 2. Then
		// half 1 lands on 3 < 5, so position moves to index 2 and count drops to 0. The result
		// points at the 5.
		return position;
	}

	internal unsafe static uint* _Adjust_forward(uint** _It)
	{
		return (uint*)*(int*)_It;
	}

	internal unsafe static uint* _Adjust_backward(uint** _It)
	{
		return (uint*)*(int*)_It;
	}

	internal unsafe static boost.tl* _Deref(std.th* pair, int unused)
	{
		return null;
	}

	internal unsafe static boost.@foreach.tn* deref(std.th** pair, boost_foreach_argument_dependent_lookup_hack hack)
	{
		return null;
	}

	internal unsafe static boost.mpl.to* deref(boost.@foreach.tn* current)
	{
		return null;
	}

	internal unsafe static boost.@foreach.tp* deref_const(std.th** pair, boost_foreach_argument_dependent_lookup_hack hack)
	{
		return null;
	}

	internal unsafe static boost.mpl.tq* deref(boost.mpl.to* condition, boost.@foreach.tp* current)
	{
		return null;
	}

	internal unsafe static boost.mpl.tr* deref(boost.tl* reference, boost.mpl.tq* condition)
	{
		return null;
	}

	/// <summary>
	/// Stores t in the first word; prepare and increment later read and advance that word.
	/// </summary>
	internal unsafe static boost.foreach_detail_.ts* make_auto_any_container(boost.foreach_detail_.ts* a, std.th* t, boost.mpl.gy* unused)
	{
		*(int*)a = (int)t;
		return a;
	}

	internal unsafe static boost.mpl.hb* deref(std.th* pair)
	{
		return null;
	}

	internal unsafe static boost.foreach_detail_.tt* deref(std.th* pair, boost.mpl.hb* condition)
	{
		return null;
	}

	/// <summary>
	/// The walk ends exactly when the two stored positions are equal; stepping past end is never
	/// detected.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool done(boost.foreach_detail_.auto_any_base* cur, boost.foreach_detail_.auto_any_base* end, boost.foreach_detail_.tt* unused)
	{
		if (*(int*)cur != *(int*)end)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Advances by 144 bytes, the same stride as operator_plus_plus(std.tv*).
	/// </summary>
	internal unsafe static void increment(boost.foreach_detail_.auto_any_base* cur, boost.foreach_detail_.tt* unused)
	{
		*(int*)cur = *(int*)cur + 144;
	}

	internal unsafe static boost.sx* prepare(boost.foreach_detail_.auto_any_base* cur, boost.foreach_detail_.tt* unused)
	{
		return (boost.sx*)*(int*)cur;
	}

	internal unsafe static std.hv* AssignmentDereferenceAction_operator_call(std.hv* t)
	{
		return t;
	}

	/// <summary>
	/// Returns the byte size of _Count 4-byte elements. _Xlength is called for counts above
	/// 1073741823, because 1073741824 &lt;&lt; 2 would overflow 32 bits. For example, 10 gives 40.
	/// </summary>
	internal static uint _Min_physical_size(uint _Count)
	{
		if (_Count > 1073741823)
		{
			_Xlength();
		}
		return _Count << 2;
	}

	internal unsafe static sbyte* operator_star(sbyte* _Ptr)
	{
		return _Ptr;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool __vc_equal(std.tv* a, std.tv* _Right)
	{
		if (*(int*)a != *(int*)_Right)
		{
			return false;
		}
		return true;
	}

	internal unsafe static std.tv* operator_plus_plus(std.tv* a)
	{
		*(int*)a = *(int*)a + 144;
		return a;
	}

	internal unsafe static boost.sx* prepare_auto_any_container(std.tv* a)
	{
		return (boost.sx*)*(int*)a;
	}

	internal unsafe static boost.foreach_detail_.ts* make_auto_any_container(boost.foreach_detail_.ts* a, std.th** t)
	{
		*(int*)a = *(int*)t;
		return a;
	}

	/// <summary>
	/// Reports true when the two stored positions differ, the inverse of operator_eq_eq.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _Target(std.gc* a, std.gc* _Right)
	{
		if (*(int*)a != *(int*)_Right)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Steps one byte at a time, matching single-byte characters.
	/// </summary>
	internal unsafe static std.gc* operator_plus_plus(std.gc* a)
	{
		*(int*)a = *(int*)a + 1;
		return a;
	}

	internal unsafe static sbyte* operator_star(std.gc* a)
	{
		return (sbyte*)*(int*)a;
	}

	internal unsafe static void _Swap_val(std.tv* a, std.tv* _Right)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool operator_eq_eq(std.gc* a, std.gc* _Right)
	{
		if (*(int*)a != *(int*)_Right)
		{
			return false;
		}
		return true;
	}

	internal unsafe static void _Copy_val(std.gc* a, std.gc* _Right)
	{
	}

	internal unsafe static void _Xran(uint** _First, uint** _Last)
	{
	}

	/// <summary>
	/// Returns the distance in 4-byte elements; 16 bytes apart gives 4.
	/// </summary>
	internal unsafe static int _Unchecked(uint* _First, uint* _Last)
	{
		return (int)((nint)_Last - (nint)_First >> 2);
	}

	internal unsafe static uint* _Unchecked_add(uint* _First, int _Off)
	{
		return (uint*)((nint)_Off * 4 + (nint)_First);
	}

	/// <summary>
	/// Plain unsigned less-than on the pointed-to values, the ordering call_const_iterator_find
	/// relies on.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool operator_call(std.su* a, uint* _Left, uint* _Right)
	{
		if (*_Left < *_Right)
		{
			return true;
		}
		return false;
	}

	internal unsafe static uint* _Unchecked_next(uint* _First)
	{
		return (uint*)((nint)_First + 4);
	}

	/// <summary>
	/// Copies the unwrapped pointer back into the stored iterator word.
	/// </summary>
	internal unsafe static void _Xran2(uint** _It, uint** _UIt)
	{
		*(int*)_It = *(int*)_UIt;
	}

	internal unsafe static void boost_hash_combine__yf(uint* seed, sbyte* v)
	{
		// Computes seed = (v + (seed << 6) + (seed >> 2) - 1640531527) ^ seed in wrapping 32-bit
		// arithmetic, with v sign-extended from a byte. For example, seed 0 and v 0 store
		// -1640531527.
		uint current = *seed;
		*(int*)seed = *v + (int)((current << 6) + (current >> 2)) - 1640531527 ^ (int)current;
	}

	internal unsafe static std.th* constant(std.th* v)
	{
		return v;
	}

	internal unsafe static std.th** constant(boost.foreach_detail_.auto_any_base* a)
	{
		return (std.th**)a;
	}

	/// <summary>
	/// Copies the first word of r. construct_from_second below copies the word at offset 4 instead.
	/// </summary>
	internal unsafe static std.tv* construct(std.tv* a, std.th* r)
	{
		*(int*)a = *(int*)r;
		return a;
	}

	internal unsafe static std.tv* construct_from_second(std.tv* a, std.th* r)
	{
		*(int*)a = *(int*)((nint)r + 4);
		return a;
	}

	internal unsafe static std.tv* constant_iterator(boost.foreach_detail_.auto_any_base* a)
	{
		return (std.tv*)a;
	}

	internal unsafe static std.hv* forward(std.hv* t)
	{
		return t;
	}

	/// <summary>
	/// Passes c as both the key and the value argument to insert_noresize, which writes its result
	/// into b; b is returned.
	/// </summary>
	internal unsafe static std.ty* insert(boost.unordered.detail.tx* a, std.ty* b, std.hv* c)
	{
		insert_noresize(a, b, c, c);
		return b;
	}

	/// <summary>
	/// Copies a 4-byte word plus the single byte at offset 4; bytes 5 through 7 of a are left
	/// unchanged.
	/// </summary>
	internal unsafe static std.tg* assign__yf(std.tg* a, std.ty* _Right)
	{
		*(int*)a = *(int*)_Right;
		*(byte*)((nint)a + 4) = *(byte*)((nint)_Right + 4);
		return a;
	}

	internal unsafe static std.hv* forward_key(std.hv* t)
	{
		return t;
	}

	internal unsafe static std.ty* insert_unique(boost.unordered.detail.tx* a, std.ty* b, std.hv* c)
	{
		insert_noresize_unique(a, b, c, c);
		return b;
	}

	internal unsafe static std.hv* forward_value(std.hv* v)
	{
		return v;
	}

	internal unsafe static boost.detail.variant.ub* make_invoke_visitor(boost.detail.variant.ub* a, Mivetix.Detail.tf* visitor)
	{
		*(int*)a = (int)visitor;
		return a;
	}

	internal unsafe static std.th* operator_star(boost.detail.uc* a)
	{
		return (std.th*)*(int*)a;
	}

	internal unsafe static boost.detail.uc* auto_any(boost.detail.uc* a, std.th* v)
	{
		*(int*)a = (int)v;
		return a;
	}

	internal unsafe static std.th* GoofProofPairPtr(std.th* v, int unused)
	{
		return v;
	}

	internal unsafe static boost.unordered.iterator_detail.ue* construct(boost.unordered.iterator_detail.ue* a, boost.unordered.iterator_detail.uf* x)
	{
		*(int*)a = *(int*)x;
		return a;
	}

	/// <summary>
	/// Moves the stored pointer by _Off four-byte elements; an _Off of -2 steps back 8 bytes.
	/// </summary>
	internal unsafe static void operator_add__yf(uint** _Where, int _Off)
	{
		*(int*)_Where = *(int*)_Where + (_Off << 2);
	}

	internal unsafe static uint** move(uint** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Same mixing formula as boost_hash_combine__yf, with an unsigned 32-bit value in place of the
	/// byte.
	/// </summary>
	internal unsafe static void boost_hash_combine__zf(uint* seed, uint value)
	{
		uint current = *seed;
		*(int*)seed = (int)(value + (current << 6) + (current >> 2)) - 1640531527 ^ (int)current;
	}

	internal unsafe static std.tv* construct_iterator(std.tv* a, std.th* c)
	{
		*(int*)a = *(int*)c;
		return a;
	}

	internal unsafe static std.tv* construct_iterator_from_second(std.tv* a, std.th* c)
	{
		*(int*)a = *(int*)((nint)c + 4);
		return a;
	}

	internal unsafe static void boost_variant_assign__yf(boost.sx* a, boost.detail.variant.ub* visitor)
	{
		// A negative discriminator maps back through -1 - which, so -1 gives 0 and -3 gives 2. The
		// raw value and the mapped value are both passed on.
		int internalWhich = *(int*)a;
		int logicalWhich;
		if (internalWhich < 0)
		{
			logicalWhich = -1 - internalWhich;
		}
		else
		{
			logicalWhich = internalWhich;
		}
		// The stored alternative begins 8 bytes into the object, after the discriminator word.
		visitation_impl(internalWhich, logicalWhich, visitor, (void*)((nint)a + 8), default(boost.mpl.gy), default(boost.sx.has_fallback_type_), 0, 0);
	}

	internal unsafe static boost.unordered.iterator_detail.uf* move(boost.unordered.iterator_detail.uf* _Arg)
	{
		return _Arg;
	}

	internal unsafe static bool* position(bool* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Records n in the first word and clears the node pointer at offset 4 and the two flag bytes
	/// at 8 and 9. release later hands out the word at offset 4.
	/// </summary>
	internal unsafe static boost.unordered.detail.uh* construct_node_holder(boost.unordered.detail.uh* a, std.ui* n)
	{
		*(int*)a = (int)n;
		*(int*)((nint)a + 4) = 0;
		*(sbyte*)((nint)a + 8) = 0;
		*(sbyte*)((nint)a + 9) = 0;
		return a;
	}

	/// <summary>
	/// Same mapping as boost_variant_assign__yf: a stored -2 reports 1.
	/// </summary>
	internal unsafe static int type(boost.sx* a)
	{
		int which = *(int*)a;
		if (which < 0)
		{
			return -1 - which;
		}
		return which;
	}

	internal unsafe static void* cast_to_void(boost.ug* a)
	{
		return (void*)a;
	}

	internal unsafe static boost.unordered.iterator_detail.uf* call_find_node(boost.unordered.detail.uj* a, boost.unordered.iterator_detail.uf* b, uint key_hash, std.hv* k)
	{
		// The start address is a plus its own first byte plus 1. When that is non-null, one more
		// byte is added before find_node_impl searches and writes the match into b.
		boost.unordered.detail.ur* start = (boost.unordered.detail.ur*)((nint)a + *(byte*)a + 1);
		boost.unordered.detail.ur* node;
		if (start != null)
		{
			node = (boost.unordered.detail.ur*)((nint)start + 1);
		}
		else
		{
			node = null;
		}
		find_node_impl((boost.unordered.detail.tx*)a, b, key_hash, k, (std.uo*)node);
		return b;
	}

	internal unsafe static uint extract_key(boost.unordered.detail.uj* a, std.hv* x)
	{
		return call_hash_function(x);
	}

	/// <summary>
	/// Returns a + 4, or null in the case where a + 3 is zero.
	/// </summary>
	internal unsafe static std.ui* info(boost.unordered.detail.uj* a)
	{
		boost.unordered.detail.um* bucket = (boost.unordered.detail.um*)((nint)a + 3);
		nint address;
		if (bucket != null)
		{
			address = (nint)bucket + 1;
		}
		else
		{
			address = 0;
		}
		return (std.ui*)address;
	}

	internal unsafe static std.tv* key_extract_second(std.th* a, std.tv* b)
	{
		*(int*)b = *(int*)((nint)a + 4);
		return b;
	}

	internal unsafe static std.tv* key_extract(std.th* a, std.tv* b)
	{
		*(int*)b = *(int*)a;
		return b;
	}

	/// <summary>
	/// Hands out the pointer at offset 4 and zeroes it, so the holder no longer refers to that
	/// node.
	/// </summary>
	internal unsafe static boost.unordered.detail.uk* release(boost.unordered.detail.uh* a)
	{
		int node = *(int*)((nint)a + 4);
		*(int*)((nint)a + 4) = 0;
		return (boost.unordered.detail.uk*)node;
	}

	internal unsafe static boost.unordered.iterator_detail.uf* assign(boost.unordered.iterator_detail.uf* a, boost.unordered.detail.ptr_bucket* x)
	{
		*(int*)a = (int)x;
		return a;
	}

	internal unsafe static std.tv* call_begin_const(std.tv* _Idst, boost.sx* _Parg, std._Container_base0* _Pvector)
	{
		*(int*)_Idst = (int)_Parg;
		return _Idst;
	}

	/// <summary>
	/// A negative discriminator marks the fallback state; type() maps it back to a logical index.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool has_fallback_type_(boost.sx* a)
	{
		return *(int*)a < 0;
	}

	internal unsafe static void* storage_address(boost.detail.aligned_storage.ul* a)
	{
		return (void*)a;
	}

	/// <summary>
	/// Reduces the hash modulo the count word at offset 4. For example, hash 25 with count 7 gives
	/// 4. A count of 0 throws DivideByZeroException.
	/// </summary>
	internal unsafe static uint adjusted_key_hash_function(boost.unordered.detail.uj* a, uint hash_value)
	{
		return hash_value % (uint)(*(int*)((nint)a + 4));
	}

	/// <summary>
	/// Returns the slot at index count, just past the regular slots. With count 8 and base B, the
	/// result is B + 32.
	/// </summary>
	internal unsafe static boost.unordered.detail.ptr_bucket* buckets(boost.unordered.detail.uj* a)
	{
		return (boost.unordered.detail.ptr_bucket*)(*(int*)((nint)a + 4) * 4 + *(int*)((nint)a + 20));
	}

	internal unsafe static boost.unordered.detail.ptr_bucket* get_bucket(boost.unordered.detail.uj* a, uint bucket_index)
	{
		// Slots are 4 bytes wide, so index 3 lies at base + 12.
		return (boost.unordered.detail.ptr_bucket*)((int)(bucket_index * 4u) + *(int*)((nint)a + 20));
	}

	internal unsafe static std.ui* address(boost.unordered.detail.um* a)
	{
		nint address;
		if (a != null)
		{
			address = (nint)a + 1;
		}
		else
		{
			address = 0;
		}
		return (std.ui*)address;
	}

	internal unsafe static std.uo* address(boost.unordered.detail.un* a)
	{
		boost.unordered.detail.ur* start = (boost.unordered.detail.ur*)((nint)a + *(byte*)a + 1);
		nint address;
		if (start != null)
		{
			address = (nint)start + 1;
		}
		else
		{
			address = 0;
		}
		return (std.uo*)address;
	}

	internal unsafe static boost.ta* get_bucket_ptr(boost.unordered.detail.un* a)
	{
		return (boost.ta*)((nint)a + *(byte*)a + 1);
	}

	/// <summary>
	/// Same modulo as adjusted_key_hash_function; bucket_count 0 throws DivideByZeroException.
	/// </summary>
	internal static uint hash_to_bucket(uint bucket_count, uint hash)
	{
		return hash % bucket_count;
	}

	internal unsafe static std.ui* bucket_ptr(boost.unordered.detail.uq* a)
	{
		return (std.ui*)a;
	}

	internal unsafe static boost.unordered.detail.ur* ptr(boost.unordered.detail.un* a)
	{
		return (boost.unordered.detail.ur*)((nint)a + *(byte*)a + 1);
	}

	internal unsafe static std.uo* node(boost.unordered.detail.ur* a)
	{
		nint address;
		if (a != null)
		{
			address = (nint)a + 1;
		}
		else
		{
			address = 0;
		}
		return (std.uo*)address;
	}

	internal unsafe static boost.ta* bucket_ptr(boost.unordered.detail.ur* a)
	{
		return (boost.ta*)a;
	}

	internal unsafe static std.uo* value(boost.unordered.detail.us* a)
	{
		return (std.uo*)a;
	}

	internal unsafe static boost.ta* start(boost.unordered.detail.ut* a)
	{
		return (boost.ta*)a;
	}

	internal unsafe static void apply_visitor(int internal_which, int logical_which, boost.detail.variant.ub* visitor, void* storage)
	{
		visitation_impl(internal_which, logical_which, visitor, storage, default(boost.mpl.gy), default(boost.sx.has_fallback_type_), 0, 0);
	}

	internal unsafe static uint extract_key(boost.ta* hf, std.hv* x)
	{
		return call_hash_function(x);
	}

	internal unsafe static std.tw* _Pocca(std.tw* _Val)
	{
		return _Val;
	}

	internal unsafe static std.hv* address(boost.unordered.iterator_detail.uf* a)
	{
		// The value starts 8 bytes into the node the iterator points to, matching node_value and
		// key.
		return (std.hv*)(*(int*)a + 8);
	}

	internal unsafe static boost.unordered.iterator_detail.uf* null_it(boost.unordered.iterator_detail.uf* a)
	{
		*(int*)a = 0;
		return a;
	}

	internal unsafe static std.hv* node_value(boost.unordered.detail.uk* a)
	{
		return (std.hv*)((nint)a + 8);
	}

	/// <summary>
	/// create_buckets rebuilds the slot array with num_buckets entries before any element is
	/// placed.
	/// </summary>
	internal unsafe static void rehash_impl(boost.unordered.detail.tx* a, uint num_buckets)
	{
		create_buckets((boost.unordered.detail.uj*)a, num_buckets);
		// Starts from the slot at index count and keeps passing what place_in_bucket returns back
		// into it. The loop stops at the first slot whose first word is zero.
		boost.unordered.detail.ptr_bucket* previous = (boost.unordered.detail.ptr_bucket*)(*(int*)((nint)a + 4) * 4 + *(int*)((nint)a + 20));
		if (*(int*)previous != 0)
		{
			do
			{
				previous = place_in_bucket((boost.unordered.detail.uj*)a, previous);
			}
			while (*(int*)previous != 0);
		}
	}

	internal unsafe static std.hv* mapped_from_value(boost.unordered.detail.uj* a, std.hv* x)
	{
		return x;
	}

	/// <summary>
	/// Computes floor(size / factor) + 1 with the float at offset 12 as the factor, saturated to
	/// uint, and passes it to call_solve_bucket_count. For example, size 10 with factor 1.0 asks
	/// for 11.
	/// </summary>
	internal unsafe static uint calculate_max_load(boost.unordered.detail.uj* a, uint size)
	{
		return call_solve_bucket_count(double_to_size_t(Math.Floor((double)size / (double)(*(float*)((nint)a + 12))) + 1.0));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool pred(std.uo* a, std.hv* _Left, std.hv* _Right)
	{
		return strings_equal(_Left, _Right);
	}

	/// <summary>
	/// Takes the slot array pointer out of the holder and zeroes the field, so the holder stops
	/// referring to it.
	/// </summary>
	internal unsafe static boost.unordered.detail.ptr_bucket* release(boost.unordered.detail.uw* a)
	{
		nint buckets = *(int*)((nint)a + 4);
		*(int*)((nint)a + 4) = 0;
		return (boost.unordered.detail.ptr_bucket*)buckets;
	}

	internal unsafe static boost.unordered.detail.ptr_bucket* buckets(boost.unordered.detail.uw* a)
	{
		return (boost.unordered.detail.ptr_bucket*)*(int*)((nint)a + 4);
	}

	/// <summary>
	/// Zeroes the three words after the allocator, so a fresh holder holds no slot array.
	/// </summary>
	internal unsafe static boost.unordered.detail.uw* init_bucket_holder(boost.unordered.detail.uw* holder, std.ux* allocator)
	{
		*(int*)holder = (int)allocator;
		*(int*)((nint)holder + 12) = 0;
		*(int*)((nint)holder + 8) = 0;
		*(int*)((nint)holder + 4) = 0;
		return holder;
	}

	internal static uint min_buckets_for_size(uint min)
	{
		return call_solve_bucket_count(min);
	}

	internal unsafe static std.hv* key(boost.unordered.detail.uk* a)
	{
		return (std.hv*)((nint)a + 8);
	}

	internal unsafe static std.hv* key(boost.unordered.detail.uy* a)
	{
		return (std.hv*)a;
	}

	/// <summary>
	/// Writes the limit to offset 16 as ceil(factor × count), saturated at uint.MaxValue like
	/// double_to_size_t. For example, factor 1.0 with 11 slots gives 11.
	/// </summary>
	internal unsafe static void recalculate_max_load(boost.unordered.detail.uj* a)
	{
		uint maxLoad;
		if (*(int*)((nint)a + 20) != 0)
		{
			double limit = Math.Ceiling((double)(*(float*)((nint)a + 12)) * (double)(uint)(*(int*)((nint)a + 4)));
			int converted;
			if (limit >= 4.294967295E+09)
			{
				converted = -1;
			}
			else
			{
				converted = (int)(uint)limit;
			}
			maxLoad = (uint)converted;
		}
		else
		{
			// With no slot array at offset 20, the limit is 0.
			maxLoad = 0u;
		}
		*(int*)((nint)a + 16) = (int)maxLoad;
	}

	internal unsafe static std.ux* itb(boost.unordered.detail.uj* a)
	{
		return (std.ux*)((nint)a + 3);
	}

	internal unsafe static std.hv* extract_value(boost.unordered.detail.uy* a)
	{
		return (std.hv*)a;
	}

	internal unsafe static std.ux* itb(boost.unordered.detail.um* a)
	{
		return (std.ux*)a;
	}

	internal unsafe static std.ux* itb(boost.unordered.detail.vb* a)
	{
		return (std.ux*)a;
	}

	internal unsafe static boost.unordered.detail.uk* move(boost.unordered.detail.uk* v)
	{
		return v;
	}

	internal unsafe static void swap(boost.unordered.detail.uk* x)
	{
	}
}
