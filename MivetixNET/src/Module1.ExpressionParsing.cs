/*
 * Helpers that work on raw memory laid out like Boost.Spirit and Boost.Fusion objects, serving a
 * parser whose results are Mivetix AST ExpressionNode values. Fields are read and written as
 * 32-bit ints at fixed byte offsets, so every offset assumes 4-byte pointers. Many methods store
 * an address (sometimes plus a fixed offset) into the first word of a small holder, or read that
 * word back as a typed pointer, so chains of calls step from one element of a sequence to the
 * next. The cen-based methods unpack first, last, context and skipper from a four-word block and
 * hand them to a component's parse routine. A few methods do real work: position counters,
 * iterator equality, and placing or back-copying 48-byte ExpressionNode elements.
 */
#pragma warning disable CS0626
#pragma warning disable CS8974
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 0626
#pragma warning disable CS8981

internal partial class Module1
{
	/// <summary>
	/// Stores the address of t in the first 32-bit word of self and returns self. auoo, auom, auon,
	/// aupg, auqf, aurk, autb and auuz use the same store-and-return pattern for their own holder
	/// types.
	/// </summary>
	internal static unsafe boost.fusion.czm* auoj(boost.fusion.czm*



		self, boost.fusion.cqt* t)
	{
		*(int*)self = (int)t;
		return self;
	}

	/// <summary>
	/// Reads the first word of self as an address and returns it as an sbyte pointer. Nothing is
	/// checked, so self must already hold a valid address.
	/// </summary>
	internal static unsafe sbyte* auol(boost.iterators.czb* self)
	{
		return (sbyte*)(*(int*)self);
	}

	/// <summary>
	/// The int argument is never read; only the address of in_seq is kept, as in auon and auva.
	/// </summary>
	internal static unsafe boost.fusion.czs* auom(boost.fusion.czs* self,
		Mivetix.AST.CallStatement* in_seq, int __unnamed001)
	{
		*(int*)self = (int)in_seq;
		return self;
	}

	internal static unsafe boost.fusion.czn* auon(boost.fusion.czn* self,
		Mivetix.AST.CallStatement* in_seq, int __unnamed001)
	{
		*(int*)self = (int)in_seq;
		return self;
	}

	internal static unsafe boost.fusion.czm* auoo(boost.fusion.czm* self,
		boost.fusion.cqt* in_cons)
	{
		*(int*)self = (int)in_cons;
		return self;
	}

	/// <summary>
	/// The body is empty, so calling it leaves self untouched.
	/// </summary>
	internal static unsafe void auop(boost.spirit.classic.cvk* self)
	{
	}

	/// <summary>
	/// Moves the counter at offset 28 of pos to the next stop. The stop width is the first word of
	/// self. Example: width 4 and counter 3 give 4 - (2 % 4) + 3 = 5, and counter 5 gives 4 - 0 + 5
	/// = 9, so counting from 1 the stops are 1, 5, 9. A width of 0 makes the % throw
	/// DivideByZeroException.
	/// </summary>
	internal static unsafe void auoq(boost.spirit.classic.dah* self,
		boost.spirit.classic.cyo* pos)
	{
		uint column;
		// This is read before the write below because the new value is computed from it.
		var tabColumn = (uint)(*(int*)((nint)pos + 28));

		column = *(uint*)self;
		*(int*)((nint)pos + 28) = (int)(column - ((tabColumn - 1) % column) + tabColumn);
	}

	/// <summary>
	/// Adds one to the counter at offset 28 of pos; self is not read.
	/// </summary>
	internal static unsafe void auor(boost.spirit.classic.dah* self,
		boost.spirit.classic.cyo* pos)
	{
		*(int*)((nint)pos + 28) = *(int*)((nint)pos + 28) + 1;
	}

	/// <summary>
	/// Adds one to the counter at offset 24 and resets the one at offset 28 to 1, the way a new
	/// line starts again at its first column. self is not read.
	/// </summary>
	internal static unsafe void auos(boost.spirit.classic.dah* self,
		boost.spirit.classic.cyo* pos)
	{
		*(int*)((nint)pos + 24) = *(int*)((nint)pos + 24) + 1;
		*(int*)((nint)pos + 28) = 1;
	}

	/// <summary>
	/// This only reinterprets self; no memory is read.
	/// </summary>
	internal static unsafe std.gc* auot(boost.iterators.czb* self)
	{
		return (std.gc*)self;
	}

	internal static unsafe boost.spirit.unused_type* auou(
		boost.spirit.unused_type* self, boost.fusion.czn* i)
	{
		return self;
	}

	/// <summary>
	/// Dereferences i once: its first word is taken as the address of the cqu. aupi and auqa do the
	/// same from a czm holder.
	/// </summary>
	internal static unsafe boost.spirit.qi.cqu* auov(boost.fusion.dai* i)
	{
		return (boost.spirit.qi.cqu*)(*(int*)i);
	}

	/// <summary>
	/// Stores the address held in i plus 28, which is the address of whatever lies 28 bytes into
	/// the object i points at. aupd is identical. aupo, aupy, auqr, aurd, aurv, ausl, autt and auun
	/// step 4 bytes instead.
	/// </summary>
	internal static unsafe boost.fusion.daj* auox(boost.fusion.daj* self,
		boost.fusion.czm* i)
	{
		*(int*)self = (*(int*)i) + 28;
		return self;
	}

	/// <summary>
	/// Calls aupt with the cqu address stored in self's first word. The other arguments and the
	/// result pass through unchanged.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool aupb(boost.spirit.qi.cvm* self,
		boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last,
		boost.spirit.unused_type* context, boost.spirit.unused_type* skipper,
		boost.spirit.unused_type* attr_)
	{
		return aupt((boost.spirit.qi.cqu*)(*(int*)self), first, last,
			context, skipper, attr_);
	}

	/// <summary>
	/// The mpl.hb argument only selects this overload; aupu decides equality.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool aupc(boost.spirit.classic.cvk* f1,
		boost.spirit.classic.cvk* f2, boost.mpl.hb __unnamed002)
	{
		return aupu(f1, (boost.iterators.czb*)f2);
	}

	internal static unsafe boost.fusion.daj* aupd(boost.fusion.daj* self,
		boost.fusion.czm* i)
	{
		*(int*)self = (*(int*)i) + 28;
		return self;
	}

	internal static unsafe boost.fusion.czm* aupe(boost.fusion.dai* self)
	{
		return (boost.fusion.czm*)self;
	}

	internal static unsafe boost.spirit.qi.daz* aupf(boost.dax* self)
	{
		return (boost.spirit.qi.daz*)(*(int*)self);
	}

	internal static unsafe boost.fusion.daj* aupg(boost.fusion.daj* self,
		boost.fusion.cqz* in_cons)
	{
		*(int*)self = (int)in_cons;
		return self;
	}

	internal static unsafe boost.spirit.unused_type* auph(
		boost.spirit.unused_type* self, boost.fusion.czn* i)
	{
		return self;
	}

	internal static unsafe boost.spirit.qi.cqu* aupi(boost.fusion.czm* i)
	{
		return (boost.spirit.qi.cqu*)(*(int*)i);
	}

	internal static unsafe int* aupl(boost.fusion.czn* i)
	{
		return (int*)(*(int*)i);
	}

	internal static unsafe boost.spirit.qi.cvh* aupm(boost.fusion.dbc* i)
	{
		return (boost.spirit.qi.cvh*)(*(int*)i);
	}

	/// <summary>
	/// Unpacks the four-word block: first at offset 0, last at 4, context at 8 and skipper at 12.
	/// It then calls aurn on the cvh whose address component holds. The result is inverted, so true
	/// means aurn returned false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool aupn(boost.spirit.qi.detail.cen* self,
		boost.spirit.qi.cvh* component, int* attr)
	{
		boost.spirit.classic.cvk* first, last;
		boost.spirit.cvl* context;
		boost.spirit.qi.cvm* skipper;

		skipper = (boost.spirit.qi.cvm*)(*(int*)((nint)self + 12));
		context = (boost.spirit.cvl*)(*(int*)((nint)self + 8));
		last = (boost.spirit.classic.cvk*)(*(int*)((nint)self + 4));
		first = (boost.spirit.classic.cvk*)(*(int*)self);
		return !aurn((boost.spirit.qi.cvh*)(*(int*)component), first, last,
			context, skipper, attr);
	}

	internal static unsafe boost.fusion.dbd* aupo(boost.fusion.dbd* self,
		boost.fusion.daj* i)
	{
		*(int*)self = (*(int*)i) + 4;
		return self;
	}

	internal static unsafe boost.fusion.dbe* aupp(boost.fusion.dbe* self,
		boost.fusion.czn* i)
	{
		*(int*)self = *(int*)i;
		return self;
	}

	/// <summary>
	/// Same unpacking as aupn, but the context is a cvp and the component's parse routine is aury
	/// writing an ExpressionNode; the result is inverted in the same way.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool aupr(boost.spirit.qi.detail.cyq* self,
		boost.spirit.qi.cuv* component, Mivetix.AST.ExpressionNode* attr)
	{
		boost.spirit.classic.cvk* first, last;
		boost.spirit.cvp* context;
		boost.spirit.qi.cvm* skipper;

		skipper = (boost.spirit.qi.cvm*)(*(int*)((nint)self + 12));
		context = (boost.spirit.cvp*)(*(int*)((nint)self + 8));
		last = (boost.spirit.classic.cvk*)(*(int*)((nint)self + 4));
		first = (boost.spirit.classic.cvk*)(*(int*)self);
		return !aury((boost.spirit.qi.cuv*)(*(int*)component), first, last,
			context, skipper, attr);
	}

	/// <summary>
	/// Two positions are equal when their flag bytes at offset 44 match and either that flag is
	/// nonzero or their first words match. Two flagged positions are always equal; with both flags
	/// clear, first words 100 and 100 are equal but 100 and 104 are not. A flagged position never
	/// equals an unflagged one.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool aupu(boost.spirit.classic.cvk* self,
		boost.iterators.czb* x)
	{
		return (*((sbyte*)self + 44) == *((sbyte*)x + 44)) &&
			((*((sbyte*)self + 44) != 0) || (*(int*)self == *(int*)x));
	}

	internal static unsafe boost.spirit.dbj* aupv(boost.spirit.dbj* self,
		boost.spirit.unused_type* attribute)
	{
		*(int*)self = (int)attribute;
		return self;
	}

	internal static unsafe boost.spirit.unused_type* aupw(
		boost.spirit.unused_type* self, boost.spirit.unused_type __unnamed000)
	{
		return self;
	}

	internal static unsafe boost.fusion.dbd* aupy(boost.fusion.dbd* self,
		boost.fusion.daj* i)
	{
		*(int*)self = (*(int*)i) + 4;
		return self;
	}

	internal static unsafe boost.fusion.daj* aupz(boost.fusion.dbc* self)
	{
		return (boost.fusion.daj*)self;
	}

	internal static unsafe boost.spirit.qi.cqu* auqa(boost.fusion.czm* i)
	{
		return (boost.spirit.qi.cqu*)(*(int*)i);
	}

	/// <summary>
	/// Only in_car is stored; in_cdr is not read. ausx, ausz and auuw follow the same pattern.
	/// </summary>
	internal static unsafe boost.fusion.dbv* auqd(boost.fusion.dbv* self,
		boost.spirit.unused_type* in_car, boost.fusion.nil_* in_cdr)
	{
		*(int*)self = (int)in_car;
		return self;
	}

	internal static unsafe void auqe(boost.dbt.dummy* self)
	{
	}

	internal static unsafe boost.fusion.dbd* auqf(boost.fusion.dbd* self,
		boost.fusion.cra* in_cons)
	{
		*(int*)self = (int)in_cons;
		return self;
	}

	/// <summary>
	/// Clears the lowest bit of the stored word before using it as an address, so a tag kept in
	/// that bit never reaches the caller. For example, a stored 4097 yields 4096. autc and auvc do
	/// the same.
	/// </summary>
	internal static unsafe boost.detail.function.dbw* auqg(boost.dbt* self)
	{
		return (boost.detail.function.dbw*)(*(int*)self & ~1);
	}

	/// <summary>
	/// Lets auqz do the work, then returns the same result pointer it was given so the caller can
	/// use it directly.
	/// </summary>
	internal static unsafe std.auq* auqh(std.np* self, std.auq* result, std.vz _Where,
		Mivetix.AST.ExpressionNode* _Val)
	{
		auqz(self, result, _Where, _Val);
		return result;
	}

	/// <summary>
	/// Empty; all three arguments are ignored.
	/// </summary>
	internal static unsafe void auqi(boost.spirit.classic.cvk* __unnamed000,
		boost.spirit.classic.cvk* __unnamed001, boost.spirit.unused_type __unnamed002)
	{
	}

	/// <summary>
	/// Overload of auph with an extra mpl.gy tag. Like the two-argument form, it returns self and
	/// ignores everything else.
	/// </summary>
	internal static unsafe boost.spirit.unused_type* auph(
		boost.spirit.unused_type* self, boost.fusion.czn* __unnamed000, boost.mpl.gy __unnamed001)
	{
		return self;
	}

	internal static unsafe int* auqk(boost.fusion.czn* i)
	{
		return (int*)(*(int*)i);
	}

	internal static unsafe boost.spirit.qi.cvh* auql(boost.fusion.daj* i)
	{
		return (boost.spirit.qi.cvh*)(*(int*)i);
	}

	/// <summary>
	/// Calls aurn on the cvh whose address self holds, and returns its result without inverting it,
	/// unlike aupn.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool auqm(boost.spirit.qi.cvh* self,
		boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last,
		boost.spirit.cvl* context, boost.spirit.qi.cvm* skipper, int* attr_)
	{
		return aurn((boost.spirit.qi.cvh*)(*(int*)self), first, last, context,
			skipper, attr_);
	}

	internal static unsafe boost.fusion.dbe* auqn(boost.fusion.dbe* self,
		boost.fusion.czn* i)
	{
		*(int*)self = *(int*)i;
		return self;
	}

	/// <summary>
	/// Returns the address four bytes past the one held in i, not the value stored there. auro,
	/// auvg and auwg compute the same.
	/// </summary>
	internal static unsafe std.hv* auqo(boost.fusion.dbe* i)
	{
		return (std.hv*)((*(int*)i) + 4);
	}

	internal static unsafe boost.spirit.qi.cvf* auqp(boost.fusion.dbz* i)
	{
		return (boost.spirit.qi.cvf*)(*(int*)i);
	}

	/// <summary>
	/// Same unpacking as aupn, then autl runs on the cvf whose address component holds; the result
	/// is inverted.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool auqq(boost.spirit.qi.detail.cen* self,
		boost.spirit.qi.cvf* component, std.hv* attr)
	{
		boost.spirit.classic.cvk* first, last;
		boost.spirit.cvl* context;
		boost.spirit.qi.cvm* skipper;

		skipper = (boost.spirit.qi.cvm*)(*(int*)((nint)self + 12));
		context = (boost.spirit.cvl*)(*(int*)((nint)self + 8));
		last = (boost.spirit.classic.cvk*)(*(int*)((nint)self + 4));
		first = (boost.spirit.classic.cvk*)(*(int*)self);
		return !autl((boost.spirit.qi.cvf*)(*(int*)component), first, last,
			context, skipper, attr);
	}

	internal static unsafe boost.fusion.dca* auqr(boost.fusion.dca* self,
		boost.fusion.dbd* i)
	{
		*(int*)self = (*(int*)i) + 4;
		return self;
	}

	internal static unsafe boost.fusion.dcb* auqs(boost.fusion.dcb* self,
		boost.fusion.dbe* i)
	{
		*(int*)self = *(int*)i;
		return self;
	}

	/// <summary>
	/// Calls aury on the cuv address stored in self and returns its result as is.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool auqu(boost.spirit.qi.cuv* self,
		boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last,
		boost.spirit.cvp* context, boost.spirit.qi.cvm* skipper,
		Mivetix.AST.ExpressionNode* attr_)
	{
		return aury((boost.spirit.qi.cuv*)(*(int*)self), first, last, context,
			skipper, attr_);
	}

	/// <summary>
	/// Copies both values into locals and discards them, so neither dest nor attr changes. auve is
	/// identical; auqw and auvf read only dest.
	/// </summary>
	internal static unsafe void auqv(boost.spirit.unused_type* dest,
		boost.spirit.unused_type* attr)
	{
		boost.spirit.unused_type unused_type, __unnamed000;

		__unnamed000 = *attr;
		unused_type = *dest;
	}

	internal static unsafe void auqw(boost.spirit.unused_type* dest,
		boost.spirit.unused_type* __unnamed000)
	{
		boost.spirit.unused_type unused_type = *dest;
	}

	internal static unsafe boost.spirit.dbj* auqx(boost.spirit.dbj* t)
	{
		return t;
	}

	internal static unsafe boost.spirit.unused_type* auqy(
		boost.spirit.unused_type* t)
	{
		return t;
	}

	/// <summary>
	/// Builds an element at the write position held at offset 4 of self. The first word is copied
	/// from value, the part at offset 8 is filled by ajlg, and the position then advances 48 bytes,
	/// one element. No room is checked here, so the caller must ensure the memory past that
	/// position is available.
	/// </summary>
	internal static unsafe void aura(std.np* self, Mivetix.AST.ExpressionNode* value)
	{
		Mivetix.AST.ExpressionNode* __c;

		__c = *(Mivetix.AST.ExpressionNode**)((nint)self + 4);
		*(sbyte**)__c = *(sbyte**)value;
		ajlg((boost.gz*)((nint)__c + 8), (boost.gz*)((nint)value + 8));
		*(int*)((nint)self + 4) = (*(int*)((nint)self + 4)) + 48;
	}

	/// <summary>
	/// Returns the address eight bytes into self, which is where ausb builds its element.
	/// </summary>
	internal static unsafe Mivetix.AST.ExpressionNode* aurc(std.dcg* self)
	{
		return (Mivetix.AST.ExpressionNode*)((nint)self + 8);
	}

	internal static unsafe boost.fusion.dca* aurd(boost.fusion.dca* self,
		boost.fusion.dbd* i)
	{
		*(int*)self = (*(int*)i) + 4;
		return self;
	}

	internal static unsafe boost.fusion.dbd* aure(boost.fusion.dbz* self)
	{
		return (boost.fusion.dbd*)self;
	}

	internal static unsafe boost.spirit.qi.cvh* aurf(boost.fusion.daj* i)
	{
		return (boost.spirit.qi.cvh*)(*(int*)i);
	}

	internal static unsafe boost.spirit.qi.cno* aurg(boost.dci* self)
	{
		return (boost.spirit.qi.cno*)(*(int*)self);
	}

	internal static unsafe boost.spirit.qi.ckw* aurh(boost.dcj* self)
	{
		return (boost.spirit.qi.ckw*)(*(int*)self);
	}

	/// <summary>
	/// Writes _Ptr into result's first word and returns result; self is not read.
	/// </summary>
	internal static unsafe std.auq* auri(std.np* self, std.auq* result,
		Mivetix.AST.ExpressionNode* _Ptr)
	{
		*(int*)result = (int)_Ptr;
		return result;
	}

	/// <summary>
	/// Empty; neither pointer is touched.
	/// </summary>
	internal static unsafe void aurj(std.np* self,
		Mivetix.AST.ExpressionNode* __unnamed000,
		Mivetix.AST.ExpressionNode* __unnamed001)
	{
	}

	internal static unsafe boost.fusion.dca* aurk(boost.fusion.dca* self,
		boost.fusion.crb* in_cons)
	{
		*(int*)self = (int)in_cons;
		return self;
	}

	/// <summary>
	/// Passes self's first word as an int and the address four bytes into self to autf, along with
	/// the unchanged parse arguments.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool aurl(boost.spirit.qi.cle* self,
		boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last,
		boost.spirit.cvl* context, boost.spirit.qi.cvm* skipper,
		boost.spirit.unused_type* attr_)
	{
		return autf(*(int*)self, first, last, context, skipper, attr_,
			(boost.fusion.clr*)((nint)self + 4));
	}

	internal static unsafe void aurm(boost.spirit.unused_type* __unnamed000,
		boost.spirit.unused_type __unnamed001)
	{
	}

	/// <summary>
	/// Overload of auqk with an ignored mpl.hb tag; it returns the address held in i.
	/// </summary>
	internal static unsafe int* auqk(boost.fusion.czn* i,
		boost.mpl.hb __unnamed000)
	{
		return (int*)(*(int*)i);
	}

	internal static unsafe boost.fusion.dbe* auqn(boost.fusion.dbe* self,
		boost.fusion.czn* i, boost.mpl.hb __unnamed001)
	{
		*(int*)self = *(int*)i;
		return self;
	}

	internal static unsafe std.hv* auro(boost.fusion.dbe* i)
	{
		return (std.hv*)((*(int*)i) + 4);
	}

	internal static unsafe boost.spirit.qi.cvf* aurp(boost.fusion.dbd* i)
	{
		return (boost.spirit.qi.cvf*)(*(int*)i);
	}

	/// <summary>
	/// Calls autl on the cvf address stored in self and returns its result uninverted.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool aurq(boost.spirit.qi.cvf* self,
		boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last,
		boost.spirit.cvl* context, boost.spirit.qi.cvm* skipper, std.hv* attr_)
	{
		return autl((boost.spirit.qi.cvf*)(*(int*)self), first, last, context,
			skipper, attr_);
	}

	internal static unsafe boost.fusion.dcb* aurr(boost.fusion.dcb* self,
		boost.fusion.dbe* i)
	{
		*(int*)self = *(int*)i;
		return self;
	}

	internal static unsafe boost.spirit.unused_type* aurs(
		boost.spirit.unused_type* self, boost.fusion.dcb* i)
	{
		return self;
	}

	internal static unsafe boost.spirit.qi.cux* aurt(boost.fusion.dcm* i)
	{
		return (boost.spirit.qi.cux*)(*(int*)i);
	}

	/// <summary>
	/// Unpacks the block like aupn, but passes component itself, recast to czj, to auto rather than
	/// the address stored in it. The result is inverted.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool auru(boost.spirit.qi.detail.cen* self,
		boost.spirit.qi.cux* component, boost.spirit.unused_type* attr)
	{
		boost.spirit.classic.cvk* first, last;
		boost.spirit.cvl* context;
		boost.spirit.qi.cvm* skipper;

		skipper = (boost.spirit.qi.cvm*)(*(int*)((nint)self + 12));
		context = (boost.spirit.cvl*)(*(int*)((nint)self + 8));
		last = (boost.spirit.classic.cvk*)(*(int*)((nint)self + 4));
		first = (boost.spirit.classic.cvk*)(*(int*)self);
		return !auto((boost.spirit.qi.czj*)component, first, last, context,
			skipper, attr);
	}

	internal static unsafe boost.fusion.dcn* aurv(boost.fusion.dcn* self,
		boost.fusion.dca* i)
	{
		*(int*)self = (*(int*)i) + 4;
		return self;
	}

	internal static unsafe Mivetix.AST.ExpressionNode* aurz(
		Mivetix.AST.ExpressionNode* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Fills the element at _Ptr from value: the first word is copied directly and the part at
	/// offset 8 goes through ajlg. ause is the same but uses bspg for that part.
	/// </summary>
	internal static unsafe void ausa(std.nr* __unnamed000,
		Mivetix.AST.ExpressionNode* _Ptr, Mivetix.AST.ExpressionNode* value)
	{
		Mivetix.AST.ExpressionNode* __ptr;

		__ptr = _Ptr;
		*(sbyte**)_Ptr = *(sbyte**)value;
		ajlg((boost.gz*)((nint)_Ptr + 8), (boost.gz*)((nint)value + 8));
	}

	/// <summary>
	/// Stores _Al_ in self's first word and fills the element area starting at offset 8 from value,
	/// then returns self. aurc gives back that offset-8 address.
	/// </summary>
	internal static unsafe std.dcg* ausb(std.dcg* self, std.nr* _Al_,
		Mivetix.AST.ExpressionNode* value)
	{
		std.dcg* _My_data;
		Mivetix.AST.ExpressionNode* __ptr;

		*(int*)self = (int)_Al_;
		_My_data = (std.dcg*)((nint)self + 8);
		__ptr = (Mivetix.AST.ExpressionNode*)_My_data;
		*(sbyte**)_My_data = *(sbyte**)value;
		ajlg((boost.gz*)((nint)_My_data + 8), (boost.gz*)((nint)value + 8));
		return self;
	}

	internal static unsafe Mivetix.AST.ExpressionNode* ausc(
		Mivetix.AST.ExpressionNode* _Val)
	{
		return _Val;
	}

	internal static unsafe Mivetix.AST.ExpressionNode* ausd(
		Mivetix.AST.ExpressionNode* _Arg)
	{
		return _Arg;
	}

	internal static unsafe void ause(std.nr* __unnamed000,
		Mivetix.AST.ExpressionNode* _Ptr, Mivetix.AST.ExpressionNode* value)
	{
		Mivetix.AST.ExpressionNode* __ptr;

		__ptr = _Ptr;
		*(sbyte**)_Ptr = *(sbyte**)value;
		bspg((boost.gz*)((nint)_Ptr + 8), (boost.gz*)((nint)value + 8));
	}

	/// <summary>
	/// Copies the 48-byte elements of [_First, _Last) so that they end just before _Dest, working
	/// from the last element back, and returns where the first copy landed. Example: with _Last =
	/// _First + 96 and _Dest = D, element 1 goes to D - 48, element 0 goes to D - 96, and D - 96 is
	/// returned. Because it copies backwards, each source element is read before a destination
	/// overlapping it at a higher address can overwrite it.
	/// </summary>
	internal static unsafe Mivetix.AST.ExpressionNode* ausf(
		Mivetix.AST.ExpressionNode* _First, Mivetix.AST.ExpressionNode* _Last,
		Mivetix.AST.ExpressionNode* _Dest)
	{
		// The guard keeps an empty range out of the do-while, which would otherwise step below
		// _First before testing; an empty range returns _Dest unchanged.
		if (_First != _Last)
			do
			{
				_Last = (Mivetix.AST.ExpressionNode*)((nint)_Last - 48);
				_Dest = (Mivetix.AST.ExpressionNode*)((nint)_Dest - 48);
				*(sbyte**)_Dest = *(sbyte**)_Last;
				// Here the part at offset 8 is copied by asvj, not by the ajlg or bspg used by the
				// other element copies in this file.
				asvj((boost.gz*)((nint)_Dest + 8),
					(boost.gz*)((nint)_Last + 8));
			}
			while (_Last != _First);

		return _Dest;
	}

	internal static unsafe boost.spirit.dco* aush(boost.spirit.dco* self,
		Mivetix.AST.ExpressionNode* attribute)
	{
		*(int*)self = (int)attribute;
		return self;
	}

	internal static unsafe Mivetix.AST.ExpressionNode* ausi(
		Mivetix.AST.ExpressionNode* val)
	{
		return val;
	}

	internal static unsafe boost.spirit.dcq* ausj(boost.spirit.dcq* self,
		int* attribute)
	{
		*(int*)self = (int)attribute;
		return self;
	}

	internal static unsafe int* ausk(int* val)
	{
		return val;
	}

	internal static unsafe boost.fusion.dcn* ausl(boost.fusion.dcn* self,
		boost.fusion.dca* i)
	{
		*(int*)self = (*(int*)i) + 4;
		return self;
	}

	internal static unsafe boost.fusion.dca* ausm(boost.fusion.dcm* self)
	{
		return (boost.fusion.dca*)self;
	}

	internal static unsafe boost.spirit.qi.cvf* ausn(boost.fusion.dbd* i)
	{
		return (boost.spirit.qi.cvf*)(*(int*)i);
	}

	internal static unsafe boost.spirit.qi.cnk* ausq(boost.cpu* self)
	{
		return (boost.spirit.qi.cnk*)(*(int*)self);
	}

	internal static unsafe boost.spirit.qi.cks* ausr(boost.dcu* self)
	{
		return (boost.spirit.qi.cks*)(*(int*)self);
	}

	/// <summary>
	/// Passes the range to anrm with self reinterpreted as the std.nr that anrm takes. autd does
	/// the same and ignores its extra std.ha tag.
	/// </summary>
	internal static unsafe void ausv(std.np* self,
		Mivetix.AST.ExpressionNode* _First, Mivetix.AST.ExpressionNode* _Last,
		Mivetix.AST.ExpressionNode* _Dest)
	{
		anrm(_First, _Last, _Dest, (std.nr*)self);
	}

	/// <summary>
	/// Passes the range to auuc with self reinterpreted the same way, and returns the pointer auuc
	/// produces.
	/// </summary>
	internal static unsafe Mivetix.AST.ExpressionNode* ausw(std.np* self,
		Mivetix.AST.ExpressionNode* _First, Mivetix.AST.ExpressionNode* _Last,
		Mivetix.AST.ExpressionNode* _Dest)
	{
		return auuc(_First, _Last, _Dest, (std.nr*)self);
	}

	internal static unsafe boost.fusion.dcw* ausx(boost.fusion.dcw* self,
		Mivetix.AST.ExpressionNode* in_car, boost.fusion.nil_* in_cdr)
	{
		*(int*)self = (int)in_car;
		return self;
	}

	internal static unsafe void ausy(boost.cmj.dummy* self)
	{
	}

	internal static unsafe boost.fusion.dcx* ausz(boost.fusion.dcx* self,
		int* in_car, boost.fusion.nil_* in_cdr)
	{
		*(int*)self = (int)in_car;
		return self;
	}

	internal static unsafe void auta(boost.dcs.dummy* self)
	{
	}

	internal static unsafe boost.fusion.dcn* autb(boost.fusion.dcn* self,
		boost.fusion.crc* in_cons)
	{
		*(int*)self = (int)in_cons;
		return self;
	}

	internal static unsafe boost.detail.function.dcy* autc(boost.dcs* self)
	{
		return (boost.detail.function.dcy*)(*(int*)self & ~1);
	}

	internal static unsafe void autd(std.np* self,
		Mivetix.AST.ExpressionNode* _First, Mivetix.AST.ExpressionNode* _Last,
		Mivetix.AST.ExpressionNode* _Dest, std.ha __unnamed003)
	{
		anrm(_First, _Last, _Dest, (std.nr*)self);
	}

	internal static unsafe boost.spirit.unused_type* aute(
		boost.spirit.unused_type* self, boost.spirit.qi.cvm* __unnamed000)
	{
		return self;
	}

	internal static unsafe int* autg(boost.fusion.czn* i)
	{
		return (int*)(*(int*)i);
	}

	internal static unsafe int* auth(int* value)
	{
		return value;
	}

	/// <summary>
	/// Empty, so nothing is written to dest. auti, autj, autx, auty, auvi and auvj all share this.
	/// </summary>
	internal static unsafe void auti(int* dest, int* attr)
	{
	}

	internal static unsafe void autj(int* dest, int* __unnamed000)
	{
	}

	internal static unsafe boost.fusion.dbe* autk(boost.fusion.dbe* self,
		boost.fusion.czn* i)
	{
		*(int*)self = *(int*)i;
		return self;
	}

	internal static unsafe std.hv* auro(boost.fusion.dbe* i,
		boost.mpl.hb __unnamed000)
	{
		return (std.hv*)((*(int*)i) + 4);
	}

	internal static unsafe boost.fusion.dcb* aurr(boost.fusion.dcb* self,
		boost.fusion.dbe* i, boost.mpl.hb __unnamed001)
	{
		*(int*)self = *(int*)i;
		return self;
	}

	internal static unsafe boost.spirit.unused_type* autm(
		boost.spirit.unused_type* self, boost.fusion.dcb* i)
	{
		return self;
	}

	internal static unsafe boost.spirit.qi.cux* autn(boost.fusion.dca* i)
	{
		return (boost.spirit.qi.cux*)(*(int*)i);
	}

	/// <summary>
	/// Returns the address 28 bytes past the one held in i; auvm is identical.
	/// </summary>
	internal static unsafe std.np* autq(boost.fusion.dcb* i)
	{
		return (std.np*)((*(int*)i) + 28);
	}

	internal static unsafe boost.spirit.qi.cvd* autr(boost.fusion.ddc* i)
	{
		return (boost.spirit.qi.cvd*)(*(int*)i);
	}

	/// <summary>
	/// Unpacks the block as aupn does and runs auxs, but the result of auxs is not used, so this
	/// always returns false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool auts(boost.spirit.qi.detail.cen* self,
		boost.spirit.qi.cvd* component, std.np* attr)
	{
		boost.spirit.classic.cvk* first, last;
		boost.spirit.cvl* context;
		boost.spirit.qi.cvm* skipper;

		skipper = (boost.spirit.qi.cvm*)(*(int*)((nint)self + 12));
		context = (boost.spirit.cvl*)(*(int*)((nint)self + 8));
		last = (boost.spirit.classic.cvk*)(*(int*)((nint)self + 4));
		first = (boost.spirit.classic.cvk*)(*(int*)self);
		auxs((boost.spirit.qi.cvd*)(*(int*)component), first, last, context,
			skipper, attr);
		return false;
	}

	internal static unsafe boost.fusion.ddd* autt(boost.fusion.ddd* self,
		boost.fusion.dcn* i)
	{
		*(int*)self = (*(int*)i) + 4;
		return self;
	}

	internal static unsafe boost.fusion.czs* autu(boost.fusion.czs* self,
		boost.fusion.dcb* i)
	{
		*(int*)self = *(int*)i;
		return self;
	}

	internal static unsafe Mivetix.AST.ExpressionNode* autw(
		Mivetix.AST.ExpressionNode* value)
	{
		return value;
	}

	internal static unsafe void autx(Mivetix.AST.ExpressionNode* dest,
		Mivetix.AST.ExpressionNode* attr)
	{
	}

	internal static unsafe void auty(Mivetix.AST.ExpressionNode* dest,
		Mivetix.AST.ExpressionNode* __unnamed000)
	{
	}

	internal static unsafe Mivetix.AST.ExpressionNode* autz(
		Mivetix.AST.ExpressionNode* _Arg)
	{
		return _Arg;
	}

	internal static unsafe boost.spirit.dcq* auua(boost.spirit.dcq* t)
	{
		return t;
	}

	internal static unsafe boost.spirit.dco* auub(boost.spirit.dco* t)
	{
		return t;
	}

	/// <summary>
	/// Empty; auug, auuh, auuk, auul, auvy and auvz have no effect.
	/// </summary>
	internal static unsafe void auug(Mivetix.AST.ExpressionNode* __unnamed000)
	{
	}

	internal static unsafe void auuh(Mivetix.AST.ExpressionNode* __unnamed000,
		Mivetix.AST.ExpressionNode* __unnamed001)
	{
	}

	internal static unsafe boost.spirit.ddj* auui(boost.spirit.ddj* self,
		std.hv* attribute)
	{
		*(int*)self = (int)attribute;
		return self;
	}

	internal static unsafe std.hv* auuj(std.hv* val)
	{
		return val;
	}

	internal static unsafe void auuk(int* __unnamed000)
	{
	}

	internal static unsafe void auul(int* __unnamed000, int* __unnamed001)
	{
	}

	internal static unsafe boost.spirit.unused_type* auum(
		boost.spirit.unused_type* self, boost.spirit.unused_type __unnamed000)
	{
		return self;
	}

	internal static unsafe boost.fusion.ddd* auun(boost.fusion.ddd* self,
		boost.fusion.dcn* i)
	{
		*(int*)self = (*(int*)i) + 4;
		return self;
	}

	internal static unsafe boost.fusion.dcn* auuo(boost.fusion.ddc* self)
	{
		return (boost.fusion.dcn*)self;
	}

	internal static unsafe boost.spirit.qi.cux* auup(boost.fusion.dca* i)
	{
		return (boost.spirit.qi.cux*)(*(int*)i);
	}

	internal static unsafe boost.fusion.dbe* auuq(boost.fusion.dbe* self,
		boost.fusion.czn* it)
	{
		*(int*)self = *(int*)it;
		return self;
	}

	internal static unsafe int* auur(boost.fusion.czn* it)
	{
		return (int*)(*(int*)it);
	}

	internal static unsafe boost.fusion.ddu* auuw(boost.fusion.ddu* self,
		std.hv* in_car, boost.fusion.nil_* in_cdr)
	{
		*(int*)self = (int)in_car;
		return self;
	}

	internal static unsafe void auux(boost.cmi.dummy* self)
	{
	}

	internal static unsafe void auuy(boost.ddr.dummy* self)
	{
	}

	internal static unsafe boost.fusion.ddd* auuz(boost.fusion.ddd* self,
		boost.fusion.crd* in_cons)
	{
		*(int*)self = (int)in_cons;
		return self;
	}

	internal static unsafe boost.fusion.dbe* auva(boost.fusion.dbe* self,
		Mivetix.AST.CallStatement* in_seq, int __unnamed001)
	{
		*(int*)self = (int)in_seq;
		return self;
	}

	/// <summary>
	/// Returns seq's own address reinterpreted as an int pointer, not anything stored inside it.
	/// </summary>
	internal static unsafe int* auvb(Mivetix.AST.CallStatement* seq)
	{
		return (int*)seq;
	}

	internal static unsafe boost.detail.function.dej* auvc(boost.ddr* self)
	{
		return (boost.detail.function.dej*)(*(int*)self & ~1);
	}

	internal static unsafe void auve(boost.spirit.unused_type* dest,
		boost.spirit.unused_type* attr)
	{
		boost.spirit.unused_type unused_type, __unnamed000;

		__unnamed000 = *attr;
		unused_type = *dest;
	}

	internal static unsafe void auvf(boost.spirit.unused_type* dest,
		boost.spirit.unused_type* __unnamed000)
	{
		boost.spirit.unused_type unused_type = *dest;
	}

	internal static unsafe std.hv* auvg(boost.fusion.dbe* i)
	{
		return (std.hv*)((*(int*)i) + 4);
	}

	internal static unsafe std.hv* auvh(std.hv* value)
	{
		return value;
	}

	internal static unsafe void auvi(std.hv* dest, std.hv* attr)
	{
	}

	internal static unsafe void auvj(std.hv* dest, std.hv* __unnamed000)
	{
	}

	internal static unsafe boost.fusion.dcb* auvk(boost.fusion.dcb* self,
		boost.fusion.dbe* i)
	{
		*(int*)self = *(int*)i;
		return self;
	}

	internal static unsafe boost.spirit.unused_type* autm(
		boost.spirit.unused_type* self, boost.fusion.dcb* __unnamed000,
		boost.mpl.gy __unnamed001)
	{
		return self;
	}

	/// <summary>
	/// Succeeds when the first byte of self equals ch_; the context argument is not read.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool auvl(boost.spirit.qi.cux* self, sbyte ch_,
		boost.spirit.cvl* __unnamed000)
	{
		return *(sbyte*)self == ch_;
	}

	internal static unsafe std.np* auvm(boost.fusion.dcb* i)
	{
		return (std.np*)((*(int*)i) + 28);
	}

	internal static unsafe boost.spirit.qi.cvd* auvn(boost.fusion.dcn* i)
	{
		return (boost.spirit.qi.cvd*)(*(int*)i);
	}

	/// <summary>
	/// Runs auxs on the cvd whose address self holds and returns true whatever auxs did.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool auvo(boost.spirit.qi.cvd* self,
		boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last,
		boost.spirit.cvl* context, boost.spirit.qi.cvm* skipper, std.np* attr_)
	{
		auxs((boost.spirit.qi.cvd*)(*(int*)self), first, last, context, skipper,
			attr_);
		return true;
	}

	internal static unsafe boost.fusion.czs* auvp(boost.fusion.czs* self,
		boost.fusion.dcb* i)
	{
		*(int*)self = *(int*)i;
		return self;
	}

	internal static unsafe boost.spirit.unused_type* auvq(
		boost.spirit.unused_type* self, boost.fusion.czs* i)
	{
		return self;
	}

	internal static unsafe boost.spirit.qi.cux* auvr(boost.fusion.den* i)
	{
		return (boost.spirit.qi.cux*)(*(int*)i);
	}

	/// <summary>
	/// Returns self unchanged; i is not read. auwb behaves the same.
	/// </summary>
	internal static unsafe boost.fusion.ceq* auvs(boost.fusion.ceq* self,
		boost.fusion.ddd* i)
	{
		return self;
	}

	/// <summary>
	/// Every argument is ignored and the result is always false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool auvu(boost.fusion.ceq* __unnamed000,
		boost.fusion.czs* __unnamed001, boost.fusion.ceq* __unnamed002,
		boost.fusion.czs* __unnamed003, boost.spirit.qi.detail.cen* __unnamed004,
		boost.mpl.hb __unnamed005)
	{
		return false;
	}

	/// <summary>
	/// Builds an element at the write position the same way aura does, then advances 48 bytes, but
	/// fills the part at offset 8 through bspg. No room check is made, so the caller must provide
	/// space.
	/// </summary>
	internal static unsafe void auvv(std.axw* self, Mivetix.AST.ExpressionNode* value)
	{
		Mivetix.AST.ExpressionNode* __c;

		__c = *(Mivetix.AST.ExpressionNode**)((nint)self + 4);
		*(sbyte**)__c = *(sbyte**)value;
		bspg((boost.gz*)((nint)__c + 8), (boost.gz*)((nint)value + 8));
		*(int*)((nint)self + 4) = (*(int*)((nint)self + 4)) + 48;
	}

	internal static unsafe boost.spirit.ddf* auvw(boost.spirit.ddf* t)
	{
		return t;
	}

	internal static unsafe boost.spirit.ddj* auvx(boost.spirit.ddj* t)
	{
		return t;
	}

	internal static unsafe void auvy(std.hv* __unnamed000)
	{
	}

	internal static unsafe void auvz(std.hv* __unnamed000, std.hv* __unnamed001)
	{
	}

	/// <summary>
	/// Keeps context_ in self's first word so that later code can find it from self.
	/// </summary>
	internal static unsafe boost.spirit.detail.ceo* auwa(
		boost.spirit.detail.ceo* self, boost.spirit.cvl* context_)
	{
		*(int*)self = (int)context_;
		return self;
	}

	internal static unsafe boost.fusion.ceq* auwb(boost.fusion.ceq* self,
		boost.fusion.ddd* i)
	{
		return self;
	}

	/// <summary>
	/// This only reinterprets self; no memory is read.
	/// </summary>
	internal static unsafe boost.fusion.ddd* auwd(boost.fusion.den* self)
	{
		return (boost.fusion.ddd*)self;
	}

	internal static unsafe boost.spirit.qi.cvd* auwe(boost.fusion.dcn* i)
	{
		return (boost.spirit.qi.cvd*)(*(int*)i);
	}

	internal static unsafe boost.fusion.dcb* auwf(boost.fusion.dcb* self,
		boost.fusion.dbe* it)
	{
		*(int*)self = *(int*)it;
		return self;
	}

	/// <summary>
	/// Returns the address held in it plus four, the same computation as auqo.
	/// </summary>
	internal static unsafe std.hv* auwg(boost.fusion.dbe* it)
	{
		return (std.hv*)((*(int*)it) + 4);
	}
}
