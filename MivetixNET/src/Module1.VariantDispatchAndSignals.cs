/*
 * Low-level helpers that work on native memory through raw pointers, storing and loading pointer
 * values as 32-bit ints at fixed byte offsets. Small routines build argument records, read and set
 * one-byte presence flags, and clear or free owned blocks. Tagged unions are dispatched by a
 * "which" index: entry points such as anap, anaw–anaz and anfi pass an index pair and a storage
 * pointer to routines like anfq, which run one handler per index and send unhandled indexes to
 * ajjn. Copy handlers allocate a new node with @new, build it from the source, and write the
 * resulting address through a target pointer held in the visitor's first word. Tree teardown in
 * andi and ando recurses down one child link and loops along the other.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Stores A_0's address as a 32-bit int in the first word of a and ignores A_1. It returns a,
	/// so the call can be used as an expression.
	/// </summary>
	internal unsafe static std.auq* anae(std.auq* a, Mivetix.AST.ExpressionNode* A_0, std._Container_base0* A_1)
	{
		*(int*)a = (int)A_0;
		return a;
	}

	/// <summary>
	/// The leading byte of a is a presence flag; this returns true when it is zero.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool anaf(boost.arn* a)
	{
		return *(sbyte*)a == 0;
	}

	/// <summary>
	/// The payload sits right after the one-byte flag, so its address is a plus 1.
	/// </summary>
	internal unsafe static boost.signals2.detail.void_type* anag(boost.arn* a)
	{
		return (boost.signals2.detail.void_type*)((byte*)a + 1);
	}

	/// <summary>
	/// Sets the flag only when it is clear. val is never read, so no payload bytes are written, and
	/// storage whose flag is already set is left as it was.
	/// </summary>
	internal unsafe static void anah(boost.optional_detail.ary* a, boost.signals2.detail.void_type* val)
	{
		if (*(sbyte*)a == 0)
		{
			*(sbyte*)a = 1;
		}
	}

	/// <summary>
	/// This overload clears the flag when it is set; on empty storage it does nothing.
	/// </summary>
	internal unsafe static void anah(boost.optional_detail.ary* a)
	{
		if (*(sbyte*)a != 0)
		{
			*(sbyte*)a = 0;
		}
	}

	/// <summary>
	/// Same layout as anag: the payload starts at byte offset 1.
	/// </summary>
	internal unsafe static boost.signals2.detail.void_type* anai(boost.optional_detail.ary* a)
	{
		return (boost.signals2.detail.void_type*)((byte*)a + 1);
	}

	/// <summary>
	/// Opposite test to anaf: true when the flag byte is nonzero.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool anaj(boost.optional_detail.ary* a)
	{
		return *(sbyte*)a != 0;
	}

	internal unsafe static void anak(boost.optional_detail.ary* a, boost.signals2.detail.void_type* val)
	{
		if (*(sbyte*)a == 0)
		{
			*(sbyte*)a = 1;
		}
	}

	/// <summary>
	/// Returns p unchanged; a and the tag argument are not read.
	/// </summary>
	internal unsafe static boost.signals2.detail.void_type* anal(boost.optional_detail.ary* a, boost.signals2.detail.void_type* p, boost.mpl.gy __unnamed001)
	{
		return p;
	}

	internal unsafe static void anam(boost.optional_detail.ary* a, boost.signals2.detail.void_type* val, boost.mpl.gy __unnamed001)
	{
	}

	/// <summary>
	/// Unlike anah and anak, this sets the flag without checking it first.
	/// </summary>
	internal unsafe static void anan(boost.optional_detail.ary* a, boost.signals2.detail.void_type* val)
	{
		*(sbyte*)a = 1;
	}

	/// <summary>
	/// The two tag locals are never assigned and carry no data; their types pick the anfh overload.
	/// The two trailing pointers are passed as null, and anfh's result is returned as is.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool anap(int internal_which, int logical_which, boost.detail.variant.awg* visitor, void* storage)
	{
		boost.anc.has_fallback_type_ has_fallback_type_;
		boost.mpl.gy gy;
		return anfh(internal_which, logical_which, visitor, storage, gy, has_fallback_type_, null, null);
	}

	/// <summary>
	/// Frees x with a size of 1 and runs no cleanup routine first.
	/// </summary>
	internal unsafe static void anaq(boost.signals2.detail.trackable_pointee* x)
	{
		delete((void*)x, 1u);
	}

	/// <summary>
	/// anaw, anax, anay and anaz share one shape and differ only in visitor type and target
	/// dispatcher (anfn, anfo, anfp, anfq). Each forwards both indexes and the storage pointer
	/// along with uninitialised tag values.
	/// </summary>
	internal unsafe static void anaw(int internal_which, int logical_which, boost.detail.variant.avs* visitor, void* storage)
	{
		boost.gz.has_fallback_type_ has_fallback_type_;
		boost.mpl.gy gy;
		anfn(internal_which, logical_which, visitor, storage, gy, has_fallback_type_, null, null);
	}

	internal unsafe static void anax(int internal_which, int logical_which, boost.detail.variant.avp* visitor, void* storage)
	{
		boost.gz.has_fallback_type_ has_fallback_type_;
		boost.mpl.gy gy;
		anfo(internal_which, logical_which, visitor, storage, gy, has_fallback_type_, null, null);
	}

	internal unsafe static void anay(int internal_which, int logical_which, boost.detail.variant.avo* visitor, void* storage)
	{
		boost.gz.has_fallback_type_ has_fallback_type_;
		boost.mpl.gy gy;
		anfp(internal_which, logical_which, visitor, storage, gy, has_fallback_type_, null, null);
	}

	internal unsafe static void anaz(int internal_which, int logical_which, boost.detail.variant.avn* visitor, void* storage)
	{
		boost.gz.has_fallback_type_ has_fallback_type_;
		boost.mpl.gy gy;
		anfq(internal_which, logical_which, visitor, storage, gy, has_fallback_type_, null, null);
	}

	/// <summary>
	/// Identity helpers: the pointer comes back unchanged, at most reinterpreted as void*.
	/// </summary>
	internal unsafe static void* anba(Mivetix.Expressions.Link* _It)
	{
		return _It;
	}

	internal unsafe static Mivetix.AST.BinaryExpressionElem* anbb(Mivetix.AST.BinaryExpressionElem* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// The first argument is not read; only the two element pointers reach aneb.
	/// </summary>
	internal unsafe static void anbc(std.nq* __unnamed000, Mivetix.AST.BinaryExpressionElem* _Ptr, Mivetix.AST.BinaryExpressionElem* a)
	{
		aneb(_Ptr, a);
	}

	/// <summary>
	/// The visitor's first word holds the target address; it goes to ajli as an int together with
	/// the source storage.
	/// </summary>
	internal unsafe static void anbd(int internal_which, boost.detail.variant.copy_into* visitor, void* storage, boost.gx* t, boost.gz.has_fallback_type_ __unnamed004, int __unnamed005)
	{
		ajli(*(int*)visitor, (boost.gx*)storage);
	}

	internal unsafe static void anbf(int internal_which, boost.detail.variant.copy_into* visitor, void* storage, boost.nj* t, boost.gz.has_fallback_type_ __unnamed004, int __unnamed005)
	{
		boost.nj* ptr = (boost.nj*)(*(int*)visitor);
		// Reserves 40 bytes for the new call-expression node. The same size is used if the block
		// has to be freed below.
		Mivetix.AST.CallExpressionContent* ptr2 = (Mivetix.AST.CallExpressionContent*)@new(40u);
		// flag becomes true only after the construction attempt returns. If anoh throws, flag is
		// still false and the finally block frees the block.
		bool flag = false;
		Mivetix.AST.CallExpressionContent* ptr3;
		try
		{
			// If the allocation returned null, no construction is tried and the target receives
			// null.
			if (ptr2 != null)
			{
				// The storage's first word is the source node's address, which anoh receives
				// together with the new block.
				Mivetix.AST.CallExpressionContent* val = (Mivetix.AST.CallExpressionContent*)(*(int*)storage);
				ptr3 = anoh(ptr2, val);
				flag = true;
			}
			else
			{
				ptr3 = null;
				flag = true;
			}
		}
		finally
		{
			// Runs only while an exception is unwinding. The block is released with the size used
			// to allocate it, and the exception keeps propagating.
			if (!flag)
			{
				delete((void*)ptr2, 40u);
			}
		}
		*(int*)ptr = (int)ptr3;
	}

	internal unsafe static void anbg(int internal_which, boost.detail.variant.copy_into* visitor, void* storage, boost.nk* t, boost.gz.has_fallback_type_ __unnamed004, int __unnamed005)
	{
		anlr(*(int*)visitor, (boost.nk*)storage);
	}

	internal unsafe static void anbh(int internal_which, boost.detail.variant.copy_into* visitor, void* storage, boost.nl* t, boost.gz.has_fallback_type_ __unnamed004, int __unnamed005)
	{
		anls(*(int*)visitor, (boost.nl*)storage);
	}

	/// <summary>
	/// Same allocate, construct, release-on-throw pattern as anbf, but for a 72-byte
	/// binary-operation node built by alml.
	/// </summary>
	internal unsafe static void anbi(int internal_which, boost.detail.variant.copy_into* visitor, void* storage, boost.nm* t, boost.gz.has_fallback_type_ __unnamed004, int __unnamed005)
	{
		boost.nm* ptr = (boost.nm*)(*(int*)visitor);
		Mivetix.AST.BinaryOpExpression* ptr2 = (Mivetix.AST.BinaryOpExpression*)@new(72u);
		bool flag = false;
		Mivetix.AST.BinaryOpExpression* ptr3;
		try
		{
			if (ptr2 != null)
			{
				Mivetix.AST.BinaryOpExpression* a = (Mivetix.AST.BinaryOpExpression*)(*(int*)storage);
				ptr3 = alml(ptr2, a);
				flag = true;
			}
			else
			{
				ptr3 = null;
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				delete((void*)ptr2, 72u);
			}
		}
		*(int*)ptr = (int)ptr3;
	}

	/// <summary>
	/// These overloads take end-of-sequence or unrolled-visitor tag types. They only call ajnn and
	/// never touch the storage or visitor. The same holds for anbp, anbq, anbu, anbv, anbz, anca,
	/// ance, ancf, ancj and anck.
	/// </summary>
	internal unsafe static void anbj(int A_0, boost.detail.variant.copy_into* A_1, void* A_2, boost.detail.variant.apply_visitor_unrolled* A_3, boost.gz.has_fallback_type_ A_4, int A_5)
	{
		ajjn();
	}

	internal unsafe static void anbk(int A_0, int A_1, boost.detail.variant.copy_into* A_2, void* A_3, boost.mpl.hb A_4, boost.gz.has_fallback_type_ A_5, boost.mpl.nh* A_6, boost.detail.variant.ni* A_7)
	{
		ajjn();
	}

	/// <summary>
	/// Equality means the first words match; the tag argument is not compared.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool anbl(boost.signals2.detail.amh* f1, boost.signals2.detail.amh* f2, boost.mpl.hb __unnamed002)
	{
		return *(int*)f1 == *(int*)f2;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool anbm(boost.signals2.detail.amj* f1, boost.signals2.detail.amj* f2, boost.mpl.hb __unnamed002)
	{
		return *(int*)f1 == *(int*)f2;
	}

	internal unsafe static void anbn(int internal_which, boost.detail.variant.destroyer* visitor, void* storage, boost.ann* t, boost.ane.has_fallback_type_ __unnamed004, int __unnamed005)
	{
		// The second word of the storage (offset 4) holds what needs releasing. A zero there means
		// nothing is released.
		uint num = (uint)(*(int*)((byte*)storage + 4));
		if (num != 0u)
		{
			ajiz(num);
		}
	}

	internal unsafe static void anbp(int A_0, boost.detail.variant.destroyer* A_1, void* A_2, boost.detail.variant.apply_visitor_unrolled* A_3, boost.ane.has_fallback_type_ A_4, int A_5)
	{
		ajjn();
	}

	internal unsafe static void anbq(int A_0, int A_1, boost.detail.variant.destroyer* A_2, void* A_3, boost.mpl.hb A_4, boost.ane.has_fallback_type_ A_5, boost.mpl.nh* A_6, boost.detail.variant.ni* A_7)
	{
		ajjn();
	}

	internal unsafe static void anbt(int internal_which, boost.detail.variant.move_storage* visitor, void* storage, std.hv* t, boost.gx.has_fallback_type_ __unnamed004, int __unnamed005)
	{
		std.hv* ptr = (std.hv*)(*(int*)visitor);
		// Guards against moving an object onto itself. Without this check, ajmn would clear the
		// destination, which is also the source, before ajmq reads from it.
		if (storage != ptr)
		{
			// The destination is cleared first and then filled from the source.
			ajmn((std.hv*)storage);
			ajmq((std.hv*)storage, ptr);
		}
	}

	internal unsafe static void anbu(int A_0, boost.detail.variant.move_storage* A_1, void* A_2, boost.detail.variant.apply_visitor_unrolled* A_3, boost.gx.has_fallback_type_ A_4, int A_5)
	{
		ajjn();
	}

	internal unsafe static void anbv(int A_0, int A_1, boost.detail.variant.move_storage* A_2, void* A_3, boost.mpl.hb A_4, boost.gx.has_fallback_type_ A_5, boost.mpl.nh* A_6, boost.detail.variant.ni* A_7)
	{
		ajjn();
	}

	/// <summary>
	/// The move-assign handler forwards the visitor and the storage, viewed as std.hv, to ankf with
	/// a constant 1.
	/// </summary>
	internal unsafe static void anby(int internal_which, boost.gx.move_assigner* visitor, void* storage, std.hv* t, boost.gx.has_fallback_type_ __unnamed004, int __unnamed005)
	{
		ankf(visitor, (std.hv*)storage, 1);
	}

	internal unsafe static void anbz(int A_0, boost.gx.move_assigner* A_1, void* A_2, boost.detail.variant.apply_visitor_unrolled* A_3, boost.gx.has_fallback_type_ A_4, int A_5)
	{
		ajjn();
	}

	internal unsafe static void anca(int A_0, int A_1, boost.gx.move_assigner* A_2, void* A_3, boost.mpl.hb A_4, boost.gx.has_fallback_type_ A_5, boost.mpl.nh* A_6, boost.detail.variant.ni* A_7)
	{
		ajjn();
	}

	/// <summary>
	/// The visitor's first word is the source, passed by value to alcx with the destination
	/// storage.
	/// </summary>
	internal unsafe static void ancd(int internal_which, boost.detail.variant.assign_storage* visitor, void* storage, std.hv* t, boost.gx.has_fallback_type_ __unnamed004, int __unnamed005)
	{
		alcx((std.hv*)storage, *(int*)visitor);
	}

	internal unsafe static void ance(int A_0, boost.detail.variant.assign_storage* A_1, void* A_2, boost.detail.variant.apply_visitor_unrolled* A_3, boost.gx.has_fallback_type_ A_4, int A_5)
	{
		ajjn();
	}

	internal unsafe static void ancf(int A_0, int A_1, boost.detail.variant.assign_storage* A_2, void* A_3, boost.mpl.hb A_4, boost.gx.has_fallback_type_ A_5, boost.mpl.nh* A_6, boost.detail.variant.ni* A_7)
	{
		ajjn();
	}

	internal unsafe static void ancj(int A_0, boost.gx.assigner* A_1, void* A_2, boost.detail.variant.apply_visitor_unrolled* A_3, boost.gx.has_fallback_type_ A_4, int A_5)
	{
		ajjn();
	}

	internal unsafe static void anck(int A_0, int A_1, boost.gx.assigner* A_2, void* A_3, boost.mpl.hb A_4, boost.gx.has_fallback_type_ A_5, boost.mpl.nh* A_6, boost.detail.variant.ni* A_7)
	{
		ajjn();
	}

	/// <summary>
	/// Fields are stored in reverse parameter order: c at offset 0, b at 4 and _This_arg at 8. The
	/// tag is ignored.
	/// </summary>
	internal unsafe static std.ara* ancl(std.ara* a, std._Exact_args_t __unnamed000, std.hv* _This_arg, std.aom* b, std.abx* c)
	{
		*(int*)a = (int)c;
		*(int*)((byte*)a + 4) = (int)b;
		*(int*)((byte*)a + 8) = (int)_This_arg;
		return a;
	}

	internal unsafe static std.axa* ancm(std.axa* a, std.hv* _Arg)
	{
		*(int*)a = (int)_Arg;
		return a;
	}

	/// <summary>
	/// Two-field record: b at offset 0 and _This_arg at 4.
	/// </summary>
	internal unsafe static std.arh* ancn(std.arh* a, std._Exact_args_t __unnamed000, std.hv* _This_arg, boost.gx* b)
	{
		*(int*)a = (int)b;
		*(int*)((byte*)a + 4) = (int)_This_arg;
		return a;
	}

	/// <summary>
	/// ancp, ancq, ancs and anct write nothing and ignore their second argument; each returns a.
	/// </summary>
	internal unsafe static boost.detail.sp_any_pointer* ancp(boost.detail.sp_any_pointer* a, boost.aqb* A_0)
	{
		return a;
	}

	internal unsafe static boost.detail.sp_any_pointer* ancq(boost.detail.sp_any_pointer* a, boost.signals2.detail.apu.invocation_state* A_0)
	{
		return a;
	}

	internal unsafe static boost.detail.sp_any_pointer* ancs(boost.detail.sp_any_pointer* a, boost.aqd* A_0)
	{
		return a;
	}

	internal unsafe static boost.detail.sp_any_pointer* anct(boost.detail.sp_any_pointer* a, boost.signals2.detail.apv.invocation_state* A_0)
	{
		return a;
	}

	/// <summary>
	/// A null x is skipped. Otherwise the object goes to anec with 1, as the low-bit argument that
	/// anhm and anhn test.
	/// </summary>
	internal unsafe static void ancu(boost.signals2.detail.aqf* x)
	{
		if (x != null)
		{
			anec(x, 1u);
		}
	}

	internal unsafe static void ancv(boost.signals2.detail.aqk* x)
	{
		if (x != null)
		{
			aned(x, 1u);
		}
	}

	internal unsafe static std.avf* ancw(std.avf* a, std._Exact_args_t __unnamed000, std.aqx* _This_arg)
	{
		*(int*)a = (int)_This_arg;
		return a;
	}

	internal unsafe static void* ancx(std.asc* _It)
	{
		return _It;
	}

	internal unsafe static std.asg** ancz(std.asg** _Val)
	{
		return _Val;
	}

	internal unsafe static void* anda(std.asg** _It)
	{
		return _It;
	}

	internal unsafe static std.asg** andb(std.asg** _Arg)
	{
		return _Arg;
	}

	internal unsafe static void* andc(std.asb* _It)
	{
		return _It;
	}

	internal unsafe static std.asj** ande(std.asj** _Val)
	{
		return _Val;
	}

	internal unsafe static void* andf(std.asj** _It)
	{
		return _It;
	}

	internal unsafe static std.asj** andg(std.asj** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// The field at offset 4 is used twice: its address is passed as the allocator-like argument,
	/// and its stored value as the second argument to ankr. The tag arguments are ignored.
	/// </summary>
	internal unsafe static std.asg* andh(std.amy* a, std.asc* _Val, std.amy._Copy_tag __unnamed001, std.ha __unnamed002)
	{
		return ankr((std.asq*)((byte*)a + 4), *(int*)((byte*)a + 4), _Val);
	}

	/// <summary>
	/// A nonzero byte at offset 13 marks the node where the walk stops. Calling this on such a node
	/// does nothing.
	/// </summary>
	internal unsafe static void andi(std.ash* a, std.asq* _Al, std.asg* _Rootnode)
	{
		if (*(sbyte*)((byte*)_Rootnode + 13) == 0)
		{
			do
			{
				// Recursion handles the subtree linked at offset 8, while the loop follows the
				// link at offset 0. Stack depth therefore grows only with the offset-8 chain. For
				// example, with A linked at offset 0 to B, and B linked to a stop node, the walk
				// clears A's offset-8 subtree, frees A, clears B's subtree, frees B, then stops.
				andi(a, _Al, (std.asg*)(*(int*)((byte*)_Rootnode + 8)));
				std.asg* rootnode = _Rootnode;
				// The next link is read before amrj frees the current node, because the node's
				// fields cannot be read after it is freed.
				_Rootnode = (std.asg*)(*(int*)_Rootnode);
				amrj(_Al, rootnode);
			}
			while (*(sbyte*)((byte*)_Rootnode + 13) == 0);
		}
	}

	internal unsafe static void* andj(boost.arx* _It)
	{
		return _It;
	}

	internal unsafe static boost.arx* andk(boost.arx* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.arr** andl(std.arr** _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.arr** andm(std.arr** _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.asj* andn(std.amz* a, std.asb* _Val, std.amz._Copy_tag __unnamed001, std.ha __unnamed002)
	{
		return ankt((std.asu*)((byte*)a + 4), *(int*)((byte*)a + 4), _Val);
	}

	/// <summary>
	/// Same walk as andi, over asj nodes, freeing each one through amrk.
	/// </summary>
	internal unsafe static void ando(std.ask* a, std.asu* _Al, std.asj* _Rootnode)
	{
		if (*(sbyte*)((byte*)_Rootnode + 13) == 0)
		{
			do
			{
				ando(a, _Al, (std.asj*)(*(int*)((byte*)_Rootnode + 8)));
				std.asj* rootnode = _Rootnode;
				_Rootnode = (std.asj*)(*(int*)_Rootnode);
				amrk(_Al, rootnode);
			}
			while (*(sbyte*)((byte*)_Rootnode + 13) == 0);
		}
	}

	internal unsafe static void* andp(boost.arv* _It)
	{
		return _It;
	}

	internal unsafe static boost.arv* andq(boost.arv* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.art** andr(std.art** _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.art** ands(std.art** _Arg)
	{
		return _Arg;
	}

	internal unsafe static boost.ane* andt(boost.ane* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// The trailing tag is ignored; the range and destination go straight to anky (andw does the
	/// same with anlb).
	/// </summary>
	internal unsafe static void andv(boost.ane* begin, boost.ane* end, boost.ane* where, boost.apx* __unnamed003)
	{
		anky(begin, end, where);
	}

	internal unsafe static void andw(boost.ann* begin, boost.ann* end, boost.ann* where, boost.apx* __unnamed003)
	{
		anlb(begin, end, where);
	}

	internal unsafe static std.qz* andz(std.qz* _Val)
	{
		return _Val;
	}

	internal unsafe static std.qd* anea(std.qd* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// aneg and aneh return null whatever they are given.
	/// </summary>
	internal unsafe static void* aneg(boost.detail.axb* a)
	{
		return null;
	}

	internal unsafe static void* aneh(boost.detail.axb* a, type_info* A_0)
	{
		return null;
	}

	/// <summary>
	/// The word at offset 12 is treated as an invocation-state pointer. ango checks it for null
	/// before cleaning up and freeing it.
	/// </summary>
	internal unsafe static void anei(boost.detail.axb* a)
	{
		ango((boost.signals2.detail.apv.invocation_state*)(*(int*)((byte*)a + 12)));
	}

	internal unsafe static void* anek(boost.detail.axc* a)
	{
		return null;
	}

	internal unsafe static void* anel(boost.detail.axc* a, type_info* A_0)
	{
		return null;
	}

	/// <summary>
	/// Same as anei, but for the other invocation-state type, handled by angn.
	/// </summary>
	internal unsafe static void anem(boost.detail.axc* a)
	{
		angn((boost.signals2.detail.apu.invocation_state*)(*(int*)((byte*)a + 12)));
	}

	/// <summary>
	/// Hands over the pointer in the second word and zeroes that word, so a later anfc call on the
	/// same object frees nothing.
	/// </summary>
	internal unsafe static std.apa* anep(std.axe* a)
	{
		int result = *(int*)((byte*)a + 4);
		*(int*)((byte*)a + 4) = 0;
		return (std.apa*)result;
	}

	internal unsafe static boost.gx.convert_copy_into* aneq(boost.gx.convert_copy_into* a, void* storage)
	{
		*(int*)a = (int)storage;
		return a;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool aner(boost.signals2.detail.amj* a, boost.signals2.detail.amj* other)
	{
		return *(int*)a == *(int*)other;
	}

	/// <summary>
	/// Returns the address 16 bytes into a, pointing inside a without copying anything.
	/// </summary>
	internal unsafe static boost.axg* anes(boost.signals2.atw* a)
	{
		return (boost.axg*)((byte*)a + 16);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool anet(boost.signals2.detail.amh* a, boost.signals2.detail.amh* other)
	{
		return *(int*)a == *(int*)other;
	}

	internal unsafe static boost.axh* aneu(boost.signals2.atx* a)
	{
		return (boost.axh*)((byte*)a + 16);
	}

	internal unsafe static void anew(std.aoj* a)
	{
		// alkq runs only when the second word equals this constant, which is the same value that
		// anfd and anfe return.
		if (82595524u == *(int*)((byte*)a + 4))
		{
			alkq();
		}
	}

	internal unsafe static void anfb(std.axi* a)
	{
		anfc((std.axe*)a);
	}

	/// <summary>
	/// The second word owns a 52-byte block that is freed when nonzero. anht and anep leave it at
	/// zero, and in that case nothing is freed.
	/// </summary>
	internal unsafe static void anfc(std.axe* a)
	{
		uint num = (uint)(*(int*)((byte*)a + 4));
		if (num != 0u)
		{
			delete((void*)num, 52u);
		}
	}

	internal unsafe static uint anfd(std.aoj* a)
	{
		return 82595524u;
	}

	/// <summary>
	/// Reinterprets the same address as std.app; nothing is read or written.
	/// </summary>
	internal static unsafe std.app* bspl(std.aoj* a)
	{
		return (std.app*)a;
	}

	internal unsafe static uint anfe(std.app* A_0)
	{
		return 82595524u;
	}

	internal static unsafe std.app* bspp(std.aqo* a)
	{
		return (std.app*)a;
	}

	/// <summary>
	/// The first word of a holds the index, and the alternatives' storage starts at offset 8.
	/// </summary>
	internal unsafe static int anfi(boost.gx* a, boost.gx.convert_copy_into* visitor)
	{
		int which = *(int*)a;
		// A negative index stands for an alternative held in backup form and is mapped to -1 -
		// which. For example, -1 gives 0 and -3 gives 2, while indexes of 0 or more are unchanged.
		int logical_which = ((which < 0) ? (-1 - which) : which);
		boost.gx.has_fallback_type_ no_backup_flag;
		boost.mpl.gy __unnamed005;
		return anme(which, logical_which, visitor, (byte*)a + 8, __unnamed005, no_backup_flag, null, null);
	}

	/// <summary>
	/// The first word is copied from *_Val1, and one byte from *_Val2 goes to offset 4.
	/// </summary>
	internal unsafe static std.awz* anfl(std.awz* a, std.apa** _Val1, bool* _Val2)
	{
		*(int*)a = *(int*)_Val1;
		*(sbyte*)((byte*)a + 4) = (sbyte)(*(byte*)_Val2);
		return a;
	}

	internal unsafe static bool* anfm(bool* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void anfq(int internal_which, int logical_which, boost.detail.variant.avn* visitor, void* storage, boost.mpl.gy __unnamed004, boost.gz.has_fallback_type_ no_backup_flag, boost.mpl.mr* __unnamed006, boost.detail.variant.mt* __unnamed007)
	{
		switch (logical_which)
		{
		// Index 0 treats the storage as a gx and directs it at the visitor's first word plus 24
		// bytes.
		case 0:
			bspo(*(int*)visitor + 24, (boost.gx*)storage);
			return;
		// Index 1 passes the storage's address, while indexes 2 through 5 pass the value held in
		// its first word.
		case 1:
			allz(*(int*)visitor, (std.hv*)storage);
			return;
		case 2:
			allz(*(int*)visitor, *(int*)storage);
			return;
		case 3:
			allz(*(int*)visitor, *(int*)storage);
			return;
		case 4:
			allz(*(int*)visitor, *(int*)storage);
			return;
		case 5:
			allz(*(int*)visitor, *(int*)storage);
			return;
		// Indexes 6 through 19, and any other value, fall through to ajjn, so only 0 to 5 reach
		// allz or bspo.
		case 6:
		case 7:
		case 8:
		case 9:
		case 10:
		case 11:
		case 12:
		case 13:
		case 14:
		case 15:
		case 16:
		case 17:
		case 18:
		case 19:
		default:
			ajjn();
			return;
		}
	}

	internal unsafe static void* anfr(Mivetix.AST.BinaryExpressionElem* _It)
	{
		return _It;
	}

	/// <summary>
	/// anfs through angh match anbd through ancd step for step, but take the mpl.hb tag form
	/// instead of a fallback flag and an int.
	/// </summary>
	internal unsafe static void anfs(int __unnamed000, boost.detail.variant.copy_into* visitor, void* storage, boost.gx* __unnamed003, boost.mpl.hb __unnamed004)
	{
		ajli(*(int*)visitor, (boost.gx*)storage);
	}

	internal unsafe static void anft(int __unnamed000, boost.detail.variant.copy_into* visitor, void* storage, boost.nj* __unnamed003, boost.mpl.hb __unnamed004)
	{
		boost.nj* ptr = (boost.nj*)(*(int*)visitor);
		Mivetix.AST.CallExpressionContent* ptr2 = (Mivetix.AST.CallExpressionContent*)@new(40u);
		bool flag = false;
		Mivetix.AST.CallExpressionContent* ptr3;
		try
		{
			if (ptr2 != null)
			{
				Mivetix.AST.CallExpressionContent* val = (Mivetix.AST.CallExpressionContent*)(*(int*)storage);
				ptr3 = anoh(ptr2, val);
				flag = true;
			}
			else
			{
				ptr3 = null;
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				delete((void*)ptr2, 40u);
			}
		}
		*(int*)ptr = (int)ptr3;
	}

	internal unsafe static void anfu(int __unnamed000, boost.detail.variant.copy_into* visitor, void* storage, boost.nk* __unnamed003, boost.mpl.hb __unnamed004)
	{
		anlr(*(int*)visitor, (boost.nk*)storage);
	}

	internal unsafe static void anfv(int __unnamed000, boost.detail.variant.copy_into* visitor, void* storage, boost.nl* __unnamed003, boost.mpl.hb __unnamed004)
	{
		anls(*(int*)visitor, (boost.nl*)storage);
	}

	/// <summary>
	/// Same guarded 72-byte allocation as anbi: the block is freed only if alml throws.
	/// </summary>
	internal unsafe static void anfw(int __unnamed000, boost.detail.variant.copy_into* visitor, void* storage, boost.nm* __unnamed003, boost.mpl.hb __unnamed004)
	{
		boost.nm* ptr = (boost.nm*)(*(int*)visitor);
		Mivetix.AST.BinaryOpExpression* ptr2 = (Mivetix.AST.BinaryOpExpression*)@new(72u);
		bool flag = false;
		Mivetix.AST.BinaryOpExpression* ptr3;
		try
		{
			if (ptr2 != null)
			{
				Mivetix.AST.BinaryOpExpression* a = (Mivetix.AST.BinaryOpExpression*)(*(int*)storage);
				ptr3 = alml(ptr2, a);
				flag = true;
			}
			else
			{
				ptr3 = null;
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				delete((void*)ptr2, 72u);
			}
		}
		*(int*)ptr = (int)ptr3;
	}

	internal unsafe static void anfx(int __unnamed000, boost.detail.variant.destroyer* visitor, void* storage, boost.ann* __unnamed003, boost.mpl.hb __unnamed004)
	{
		uint num = (uint)(*(int*)((byte*)storage + 4));
		if (num != 0u)
		{
			ajiz(num);
		}
	}

	/// <summary>
	/// The self-move check has the same purpose as in anbt.
	/// </summary>
	internal unsafe static void angb(int __unnamed000, boost.detail.variant.move_storage* visitor, void* storage, std.hv* __unnamed003, boost.mpl.hb __unnamed004)
	{
		std.hv* ptr = (std.hv*)(*(int*)visitor);
		if (storage != ptr)
		{
			ajmn((std.hv*)storage);
			ajmq((std.hv*)storage, ptr);
		}
	}

	internal unsafe static void ange(int __unnamed000, boost.gx.move_assigner* visitor, void* storage, std.hv* __unnamed003, boost.mpl.hb __unnamed004)
	{
		ankf(visitor, (std.hv*)storage, 1);
	}

	internal unsafe static void angh(int __unnamed000, boost.detail.variant.assign_storage* visitor, void* storage, std.hv* __unnamed003, boost.mpl.hb __unnamed004)
	{
		alcx((std.hv*)storage, *(int*)visitor);
	}

	internal unsafe static std.arb* angl(std.arb* a, std._Exact_args_t __unnamed000, std.aom* _This_arg, std.abx* b)
	{
		*(int*)a = (int)b;
		*(int*)((byte*)a + 4) = (int)_This_arg;
		return a;
	}

	internal unsafe static std.ari* angm(std.ari* a, std._Exact_args_t __unnamed000, boost.gx* _This_arg)
	{
		*(int*)a = (int)_This_arg;
		return a;
	}

	/// <summary>
	/// After a non-null check, anho runs and the 16-byte block is freed. ango does the same through
	/// anhp.
	/// </summary>
	internal unsafe static void angn(boost.signals2.detail.apu.invocation_state* x)
	{
		if (x != null)
		{
			anho(x);
			delete((void*)x, 16u);
		}
	}

	internal unsafe static void ango(boost.signals2.detail.apv.invocation_state* x)
	{
		if (x != null)
		{
			anhp(x);
			delete((void*)x, 16u);
		}
	}

	internal unsafe static std.ii* angp(std.ii* a, std._Exact_args_t A_0)
	{
		return a;
	}

	internal unsafe static std.axk* angq(std.axk* a, std.aqx* _Arg)
	{
		*(int*)a = (int)_Arg;
		return a;
	}

	/// <summary>
	/// Reads the tuple's first word as the stored aqx pointer.
	/// </summary>
	internal unsafe static std.aqx* angs(std.avf* _Tuple)
	{
		return (std.aqx*)(*(int*)_Tuple);
	}

	/// <summary>
	/// Copies the first word, then copies the optional field at offset 4. Its flag is cleared
	/// first, and its value word at offset 8 is copied and the flag set only when the source flag
	/// is nonzero. When the source is empty, the destination's value word is left as it was.
	/// </summary>
	[SpecialName]
	internal unsafe static std.aqx* angt(std.aqx* a, std.aqx* A_0)
	{
		*(int*)a = *(int*)A_0;
		boost.ark* ptr = (boost.ark*)((byte*)a + 4);
		*(sbyte*)ptr = 0;
		sbyte b = *(sbyte*)((byte*)A_0 + 4);
		if (b != 0)
		{
			*(int*)((byte*)ptr + 4) = *(int*)((byte*)A_0 + 4 + 4);
			*(sbyte*)ptr = 1;
		}
		return a;
	}

	internal unsafe static std.asg* angv(std.amy* a, std.asc* b)
	{
		return ankr((std.asq*)((byte*)a + 4), *(int*)((byte*)a + 4), b);
	}

	internal unsafe static std.asj* angw(std.amz* a, std.asb* b)
	{
		return ankt((std.asu*)((byte*)a + 4), *(int*)((byte*)a + 4), b);
	}

	internal unsafe static void anha(int A_0, boost.detail.variant.copy_into* A_1, void* A_2, boost.detail.variant.apply_visitor_unrolled* A_3, boost.ane.has_fallback_type_ A_4, int A_5)
	{
		ajjn();
	}

	internal unsafe static void anhb(int A_0, int A_1, boost.detail.variant.copy_into* A_2, void* A_3, boost.mpl.hb A_4, boost.ane.has_fallback_type_ A_5, boost.mpl.nh* A_6, boost.detail.variant.ni* A_7)
	{
		ajjn();
	}

	internal unsafe static boost.ane* anhc(boost.ane* _First, boost.ane* _Last, boost.ane* _Dest)
	{
		return anky(_First, _Last, _Dest);
	}

	/// <summary>
	/// Divides the byte distance between the stored pointers by the 12-byte element size. For
	/// example, 36 bytes apart gives 3.
	/// </summary>
	internal unsafe static int anhd(boost.ane** _First, boost.ane** _Last)
	{
		return (int)(*(int*)_Last - *(int*)_First) / 12;
	}

	/// <summary>
	/// Returns the pointer stored at _It; _Off is not read.
	/// </summary>
	internal unsafe static boost.ane* anhe(boost.ane** _It, int _Off)
	{
		return (boost.ane*)(*(int*)_It);
	}

	internal unsafe static boost.ann* anhf(boost.ann* _First, boost.ann* _Last, boost.ann* _Dest)
	{
		return anlb(_First, _Last, _Dest);
	}

	internal unsafe static boost.ann* anhg(boost.ann** _It)
	{
		return (boost.ann*)(*(int*)_It);
	}

	internal unsafe static int anhh(boost.ann** _First, boost.ann** _Last)
	{
		// Shifting right by 3 divides by the 8-byte element size. For example, 40 bytes apart
		// gives 5.
		return *(int*)_Last - *(int*)_First >> 3;
	}

	internal unsafe static boost.ann* anhi(boost.ann** _It, int _Off)
	{
		return (boost.ann*)(*(int*)_It);
	}

	/// <summary>
	/// Swaps in the new pointer and returns the old one, so the caller takes ownership of the old
	/// value.
	/// </summary>
	internal unsafe static std.apa* anhl(std.apa** _Val, void** _New_val)
	{
		int result = *(int*)_Val;
		*(int*)_Val = (int)(*_New_val);
		return (std.apa*)result;
	}

	/// <summary>
	/// Cleanup through anho always runs, but the memory is freed only when bit 0 of A_0 is set: 1
	/// frees it and 0 does not. The returned pointer is a either way.
	/// </summary>
	internal unsafe static void* anhm(boost.signals2.detail.apu.invocation_state* a, uint A_0)
	{
		anho(a);
		if ((A_0 & 1) != 0)
		{
			delete((void*)a, 16u);
		}
		return a;
	}

	internal unsafe static void* anhn(boost.signals2.detail.apv.invocation_state* a, uint A_0)
	{
		anhp(a);
		if ((A_0 & 1) != 0)
		{
			delete((void*)a, 16u);
		}
		return a;
	}

	/// <summary>
	/// The same optional copy as in angt, with the flag at offset 0 and the value at offset 4.
	/// </summary>
	[SpecialName]
	internal unsafe static boost.ark* anhr(boost.ark* a, boost.ark* rhs)
	{
		*(sbyte*)a = 0;
		sbyte b = *(sbyte*)rhs;
		if (b != 0)
		{
			*(int*)((byte*)a + 4) = *(int*)((byte*)rhs + 4);
			*(sbyte*)a = 1;
		}
		return a;
	}

	/// <summary>
	/// The second word is zeroed before amiv runs, so if amiv does not return, the word reads zero
	/// rather than an older value. The result of amiv, called with the first word and 1, is then
	/// stored there.
	/// </summary>
	internal unsafe static void anhs(std.axe* a)
	{
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 4) = (int)amiv(*(int*)a, 1u);
	}

	/// <summary>
	/// Stores the allocator-like pointer and an empty second word. anfc frees nothing until anhs
	/// fills it.
	/// </summary>
	internal unsafe static std.axe* anht(std.axe* a, std.app* _Al_)
	{
		*(int*)a = (int)_Al_;
		*(int*)((byte*)a + 4) = 0;
		return a;
	}

	[SpecialName]
	internal unsafe static boost.optional_detail.arw* anhu(boost.optional_detail.arw* a, boost.optional_detail.arw* rhs)
	{
		*(sbyte*)a = 0;
		if (*(sbyte*)rhs != 0)
		{
			*(int*)((byte*)a + 4) = *(int*)((byte*)rhs + 4);
			*(sbyte*)a = 1;
		}
		return a;
	}

	/// <summary>
	/// Writes the value before setting the flag, so the field becomes set with the new int.
	/// </summary>
	internal unsafe static void anhv(boost.optional_detail.arw* a, int* val)
	{
		*(int*)((byte*)a + 4) = *val;
		*(sbyte*)a = 1;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool anhw(boost.optional_detail.arw* a)
	{
		return *(sbyte*)a != 0;
	}

	/// <summary>
	/// ania and anib call ajjn and then return null without using their arguments.
	/// </summary>
	internal unsafe static boost.ane* ania(boost.ane* a, int A_0, boost.detail.variant.awh* A_1, void* A_2, boost.detail.variant.apply_visitor_unrolled* A_3, boost.anc.has_fallback_type_ A_4, int A_5)
	{
		ajjn();
		return null;
	}

	internal unsafe static boost.ane* anib(boost.ane* a, int A_0, int A_1, boost.detail.variant.awh* A_2, void* A_3, boost.mpl.hb A_4, boost.anc.has_fallback_type_ A_5, boost.mpl.nh* A_6, boost.detail.variant.ni* A_7)
	{
		ajjn();
		return null;
	}
}
