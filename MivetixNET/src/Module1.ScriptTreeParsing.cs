/*
 * Adapts pointer-based parser expressions, contexts and parse functions to one another without
 * copying any data. Small accessors either load a pointer stored at byte offset 0 or 4 of a node,
 * or return the address of a sub-object inside it. Identity helpers, casts and many transforms
 * hand back one of their arguments unchanged. The parse entry points take the attribute pointer
 * from the first slot of a context and forward it, with the iterator range and skipper, to a
 * shared parse routine along with a default-constructed gy. Contexts built by bibd or bigb hold an
 * rmc pointer at offset 0 and a default_actions pointer at offset 4, and bihi, bihj and bige read
 * those slots back in the same layout.
 */
using boost.detail;
using boost.detail.function;
using boost.fusion;
using boost.mpl;
using boost.phoenix;
using boost.phoenix._context;
using boost.phoenix._state;
using boost.proto;
using boost.proto._state;
using boost.proto._value;
using boost.proto.cst;
using boost.proto.cto;
using boost.proto.detail.rpx;
using boost.proto.exprns_;
using boost.proto.fio;
using boost.proto.rtk;
using boost.spirit;
using boost.spirit.classic;
using boost.spirit.detail;
using boost.spirit.detail.cts;
using boost.spirit.qi;
using boost.spirit.qi.detail;
using boost.spirit.tag;
using Mivetix;
using Mivetix.AST;
using std;
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Reads the th pointer from the first slot of a2 and passes it to bief as the attribute,
	/// together with the same range and skipper, with the function buffer reinterpreted as rae. U1
	/// marshals the bool result as a single byte.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool bhyl(function_buffer* function_obj_ptr, cvk* a0, cvk* a1, fnl* a2, cvm* a3)
	{
		th* a = *(th**)a2;
		return bief((rae*)function_obj_ptr, a0, a1, a2, a3, a);
	}

	/// <summary>
	/// The result is always b. data is dereferenced, so it must point to readable memory even when
	/// expr and the state are ignored.
	/// </summary>
	internal static unsafe eol_parser* bhys(rkk* a, eol_parser* b, dop* expr, qye* __unnamed001, unused_type* data)
	{
		unused_type unused_type;
		unused_type unused_type2;
		unused_type unused_type3 = *data;
		unused_type = unused_type2;
		return b;
	}

	/// <summary>
	/// Same pattern as bhys, but for an eps_parser: returns b, and data must be dereferenceable.
	/// </summary>
	internal static unsafe eps_parser* bhyu(rkz* a, eps_parser* b, cgy* expr, qyd* __unnamed001, unused_type* data)
	{
		unused_type unused_type;
		unused_type unused_type2;
		unused_type unused_type3 = *data;
		unused_type = unused_type2;
		return b;
	}

	/// <summary>
	/// Loads the pointer held in the first slot of e. bhyz reads the slot 4 bytes further on, so
	/// this layout assumes two adjacent 4-byte pointer fields.
	/// </summary>
	internal static unsafe qqr* bhyy(qrb* e)
	{
		return *(qqr**)e;
	}

	internal static unsafe qra* bhyz(qrb* e)
	{
		return *(qra**)((byte*)e + 4);
	}

	/// <summary>
	/// Paired with bhzb: slot 0 of a qqw holds an ecw pointer and slot 4 holds a qqv pointer.
	/// </summary>
	internal static unsafe ecw* bhza(qqw* e)
	{
		return *(ecw**)e;
	}

	internal static unsafe qqv* bhzb(qqw* e)
	{
		return *(qqv**)((byte*)e + 4);
	}

	/// <summary>
	/// For a qqx the order is reversed compared with qqw: the qqw pointer is at offset 0 and the
	/// ecw pointer is at offset 4.
	/// </summary>
	internal static unsafe qqw* bhzc(qqx* e)
	{
		return *(qqw**)e;
	}

	internal static unsafe ecw* bhzd(qqx* e)
	{
		return *(ecw**)((byte*)e + 4);
	}

	internal static unsafe cgy* bhze(qqu* e)
	{
		return *(cgy**)e;
	}

	internal static unsafe qqr* bhzf(qqu* e)
	{
		return *(qqr**)((byte*)e + 4);
	}

	/// <summary>
	/// In a qqs, bhzj reads the qqt pointer at offset 0, while this method reads the qqr pointer 4
	/// bytes in.
	/// </summary>
	internal static unsafe qqr* bhzh(qqs* e)
	{
		return *(qqr**)((byte*)e + 4);
	}

	internal static unsafe qqt* bhzj(qqs* e)
	{
		return *(qqt**)e;
	}

	/// <summary>
	/// A qqq holds a dop pointer at offset 0 and a qqp pointer at offset 4, which bhzl reads.
	/// </summary>
	internal static unsafe dop* bhzk(qqq* e)
	{
		return *(dop**)e;
	}

	internal static unsafe qqp* bhzl(qqq* e)
	{
		return *(qqp**)((byte*)e + 4);
	}

	/// <summary>
	/// Reinterprets the same address as qqi; nothing is copied.
	/// </summary>
	internal static unsafe qqi* bhzt(qqj* a)
	{
		return (qqi*)a;
	}

	/// <summary>
	/// Each bhz* overload forwards the manager operation on the two function buffers to its own
	/// handler (biap through bial). The tag argument only picks the overload and is not passed on.
	/// </summary>
	internal static unsafe void bhzu(function_buffer* in_buffer, function_buffer* out_buffer, functor_manager_operation_type op, function_obj_tag __unnamed003)
	{
		biap(in_buffer, out_buffer, op);
	}

	internal static unsafe void bhzv(function_buffer* in_buffer, function_buffer* out_buffer, functor_manager_operation_type op, function_obj_tag __unnamed003)
	{
		biao(in_buffer, out_buffer, op);
	}

	internal static unsafe void bhzw(function_buffer* in_buffer, function_buffer* out_buffer, functor_manager_operation_type op, function_obj_tag __unnamed003)
	{
		bian(in_buffer, out_buffer, op);
	}

	internal static unsafe void bhzx(function_buffer* in_buffer, function_buffer* out_buffer, functor_manager_operation_type op, function_obj_tag __unnamed003)
	{
		biam(in_buffer, out_buffer, op);
	}

	internal static unsafe void bhzy(function_buffer* in_buffer, function_buffer* out_buffer, functor_manager_operation_type op, function_obj_tag __unnamed003)
	{
		bial(in_buffer, out_buffer, op);
	}

	/// <summary>
	/// Identity helpers that return the pointer they receive.
	/// </summary>
	internal static unsafe qrb* biab(qrb* a)
	{
		return a;
	}

	internal static unsafe qqx* biac(qqx* a)
	{
		return a;
	}

	internal static unsafe qqw* biad(qqw* a)
	{
		return a;
	}

	internal static unsafe qqu* biae(qqu* a)
	{
		return a;
	}

	internal static unsafe qqs* biaf(qqs* a)
	{
		return a;
	}

	internal static unsafe qqq* biag(qqq* a)
	{
		return a;
	}

	internal static unsafe qqi* biah(qqi* a)
	{
		return a;
	}

	/// <summary>
	/// These hb-tagged overloads route to the same handlers as the function_obj_tag ones, so both
	/// tags give identical buffer handling.
	/// </summary>
	internal static unsafe void bhzu(function_buffer* in_buffer, function_buffer* out_buffer, functor_manager_operation_type op, hb __unnamed003)
	{
		biap(in_buffer, out_buffer, op);
	}

	internal static unsafe void bhzv(function_buffer* in_buffer, function_buffer* out_buffer, functor_manager_operation_type op, hb __unnamed003)
	{
		biao(in_buffer, out_buffer, op);
	}

	internal static unsafe void bhzw(function_buffer* in_buffer, function_buffer* out_buffer, functor_manager_operation_type op, hb __unnamed003)
	{
		bian(in_buffer, out_buffer, op);
	}

	internal static unsafe void bhzx(function_buffer* in_buffer, function_buffer* out_buffer, functor_manager_operation_type op, hb __unnamed003)
	{
		biam(in_buffer, out_buffer, op);
	}

	internal static unsafe void bhzy(function_buffer* in_buffer, function_buffer* out_buffer, functor_manager_operation_type op, hb __unnamed003)
	{
		bial(in_buffer, out_buffer, op);
	}

	/// <summary>
	/// Returns b without reading any other argument, so unlike bhys none of them need to be valid.
	/// </summary>
	internal static unsafe nil_* biai(rgh* a, nil_* b, qqp* A_0, nil_* A_1, unused_type* A_2)
	{
		return b;
	}

	/// <summary>
	/// Returns b. d is dereferenced, so it must be valid.
	/// </summary>
	internal static unsafe rad* biak(rfg* a, rad* b, dop* e, nil_* s, unused_type* d)
	{
		unused_type unused_type;
		unused_type unused_type2;
		unused_type unused_type3 = *d;
		unused_type = unused_type2;
		return b;
	}

	internal static unsafe rad* biar(rhc* a, rad* b, dop* expr, nil_* state, unused_type* data)
	{
		unused_type unused_type;
		unused_type unused_type2;
		unused_type unused_type3 = *data;
		unused_type = unused_type2;
		return b;
	}

	/// <summary>
	/// Returns the incoming state s unchanged.
	/// </summary>
	internal static unsafe rad* biau(rih* a, qqo* __unnamed000, rad* s, unused_type* __unnamed002)
	{
		return s;
	}

	internal static unsafe qqk* bibc(rma* a, qqk* val, unused_type __unnamed001)
	{
		return val;
	}

	/// <summary>
	/// Builds a two-slot context in place: env goes at offset 0 and actions at offset 4. Returns a
	/// so the call can be chained.
	/// </summary>
	internal static unsafe rmb* bibd(rmb* a, rmc* env, default_actions* actions)
	{
		*(rmc**)a = env;
		*(default_actions**)((byte*)a + 4) = actions;
		return a;
	}

	/// <summary>
	/// Takes the attribute pointer from the first slot of context and forwards it to bilw with a
	/// fresh gy. biea does the same, and bigu is the form that already has the attribute.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool bibf(qwc* a, cvk* first, cvk* last, dbj* context, cvm* skipper)
	{
		unused_type* a_ = *(unused_type**)context;
		gy gy = default(gy);
		return bilw((qwl*)a, first, last, context, skipper, a_, gy);
	}

	/// <summary>
	/// The ScriptTree pointer in the first slot of context becomes the attribute handed to bigw.
	/// biec is the form that takes that pointer directly.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool bibg(qwb* a, cvk* first, cvk* last, rbe* context, cvm* skipper)
	{
		ScriptTree* attr_ = *(ScriptTree**)context;
		gy gy = default(gy);
		return bigw((qwi*)a, first, last, context, skipper, attr_, gy);
	}

	/// <summary>
	/// Same unpacking as bibf, but the call goes to bilz. bied and bigx are the matching variants.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool bibh(qwa* a, cvk* first, cvk* last, dbj* context, cvm* skipper)
	{
		unused_type* a_ = *(unused_type**)context;
		gy gy = default(gy);
		return bilz((qwf*)a, first, last, context, skipper, a_, gy);
	}

	/// <summary>
	/// Identical to bhyl except that the functor arrives as a qox.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool bibi(qox* a, cvk* first, cvk* last, fnl* context, cvm* skipper)
	{
		th* a_ = *(th**)context;
		return bief((rae*)a, first, last, context, skipper, a_);
	}

	/// <summary>
	/// Loads the ece pointer from slot 0 of the qqv that bhzb returns.
	/// </summary>
	internal static unsafe ece* bibk(qqv* expr2)
	{
		return *(ece**)expr2;
	}

	internal static unsafe epy* bswp(ecw* e)
	{
		return (epy*)e;
	}

	internal static unsafe eol* bibo(dop* e)
	{
		return (eol*)e;
	}

	/// <summary>
	/// Returns a without storing car into it, so a keeps its prior contents.
	/// </summary>
	internal static unsafe rmj* bibp(rmj* a, eol* car)
	{
		return a;
	}

	/// <summary>
	/// Returns b. modifiers is dereferenced and must be valid.
	/// </summary>
	internal static unsafe eol_parser* bibq(cwx* a, eol_parser* b, rmj* elements, unused_type* modifiers)
	{
		unused_type unused_type;
		unused_type unused_type2;
		unused_type unused_type3 = *modifiers;
		unused_type = unused_type2;
		return b;
	}

	internal static unsafe ecw* bibr(qqr* expr2)
	{
		return *(ecw**)expr2;
	}

	internal static unsafe qqz* bibt(qra* expr2)
	{
		return *(qqz**)expr2;
	}

	internal static unsafe rix* bibz(qqt* e)
	{
		return (rix*)e;
	}

	/// <summary>
	/// These return addresses inside seq, not loaded pointers: the rix is at offset 0 and the riz
	/// begins at offset 4. biej/biek and bifh/bifg do the same.
	/// </summary>
	internal static unsafe rix* bicc(rjb* seq)
	{
		return (rix*)seq;
	}

	internal static unsafe riz* bicd(rjb* seq)
	{
		return (riz*)((byte*)seq + 4);
	}

	/// <summary>
	/// bice and bicf split a qqp into the dop pointer at offset 4 and the qqo pointer at offset 0.
	/// bicy and bicx repeat this exactly.
	/// </summary>
	internal static unsafe dop* bice(qqp* e)
	{
		return *(dop**)((byte*)e + 4);
	}

	internal static unsafe qqo* bicf(qqp* e)
	{
		return *(qqo**)e;
	}

	/// <summary>
	/// Loads the qqn pointer at offset 4 of a qqo. bich and bicv instead give the qqo's own address
	/// typed as cpw.
	/// </summary>
	internal static unsafe qqn* bicg(qqo* e)
	{
		return *(qqn**)((byte*)e + 4);
	}

	internal static unsafe cpw* bich(qqo* e)
	{
		return (cpw*)e;
	}

	internal static unsafe eol_parser* bici(crl* a, eol_parser* b, dop* e, nil_* s, unused_type* d)
	{
		unused_type unused_type;
		unused_type unused_type2;
		unused_type unused_type3 = *d;
		unused_type = unused_type2;
		return b;
	}

	/// <summary>
	/// Returns a, leaving car and cdr unstored. bhqn behaves the same way.
	/// </summary>
	internal static unsafe rad* bicj(rad* a, eol_parser* car, nil_* cdr)
	{
		return a;
	}

	internal static unsafe eol_parser* bicq(rmw* a, eol_parser* b, dop* expr, nil_* __unnamed001, unused_type* data)
	{
		unused_type unused_type;
		unused_type unused_type2;
		unused_type unused_type3 = *data;
		unused_type = unused_type2;
		return b;
	}

	internal static unsafe cpw* bicv(qqo* e)
	{
		return (cpw*)e;
	}

	internal static unsafe qqn* bicw(qqo* e)
	{
		return *(qqn**)((byte*)e + 4);
	}

	internal static unsafe qqo* bicx(qqp* e)
	{
		return *(qqo**)e;
	}

	internal static unsafe dop* bicy(qqp* e)
	{
		return *(dop**)((byte*)e + 4);
	}

	internal static unsafe rad* bhqn(rad* a, eol_parser* in_car, nil_* in_cdr)
	{
		return a;
	}

	/// <summary>
	/// Returns b; both unused_type arguments are passed by value and ignored.
	/// </summary>
	internal static unsafe eol_parser* bidf(rni* a, eol_parser* b, unused_type A_0, unused_type A_1)
	{
		return b;
	}

	internal static unsafe rmj* bidg(rmj* a, eol* in_car)
	{
		return a;
	}

	internal static unsafe qra* bidh(qra* a)
	{
		return a;
	}

	internal static unsafe qqv* bidi(qqv* a)
	{
		return a;
	}

	internal static unsafe qqr* bidj(qqr* a)
	{
		return a;
	}

	internal static unsafe erb* bswq(era* a)
	{
		return (erb*)a;
	}

	internal static unsafe rnk* bidk(rnj* a)
	{
		return (rnk*)a;
	}

	internal static unsafe dop* bidl(dop* a)
	{
		return a;
	}

	internal static unsafe qqp* bidp(qqp* a)
	{
		return a;
	}

	internal static unsafe qqo* bidq(qqo* a)
	{
		return a;
	}

	internal static unsafe erb* bswr(erb* a)
	{
		return a;
	}

	internal static unsafe rnk* bidr(rnk* a)
	{
		return a;
	}

	/// <summary>
	/// Returns b without reading any other argument.
	/// </summary>
	internal static unsafe nil_* bids(rgg* a, nil_* b, qqz* A_0, nil_* A_1, unused_type* A_2)
	{
		return b;
	}

	internal static unsafe qrj* bidx(qrj* v)
	{
		return v;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool biea(qwc* a, cvk* first, cvk* last, dbj* context, cvm* skipper, gy __unnamed004)
	{
		unused_type* a_ = *(unused_type**)context;
		gy gy = default(gy);
		return bilw((qwl*)a, first, last, context, skipper, a_, gy);
	}

	/// <summary>
	/// Loads the ScriptTree pointer from the first slot of a qyf sequence. bigv is identical.
	/// </summary>
	internal static unsafe ScriptTree* bieb(qyf* seq)
	{
		return *(ScriptTree**)seq;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool biec(qwi* a, cvk* first, cvk* last, rbe* context, cvm* skipper, ScriptTree* attr_)
	{
		gy gy = default(gy);
		return bigw(a, first, last, context, skipper, attr_, gy);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool bied(qwa* a, cvk* first, cvk* last, dbj* context, cvm* skipper, gy __unnamed004)
	{
		unused_type* a_ = *(unused_type**)context;
		gy gy = default(gy);
		return bilz((qwf*)a, first, last, context, skipper, a_, gy);
	}

	/// <summary>
	/// Loads the th pointer from slot 0 of a fno. bigy does the same.
	/// </summary>
	internal static unsafe th* biee(fno* seq)
	{
		return *(th**)seq;
	}

	internal static unsafe unused_type* bieh(unused_type* a, eol* A_0)
	{
		return a;
	}

	internal static unsafe rix* biei(ros* a, rix* val, unused_type __unnamed001)
	{
		return val;
	}

	internal static unsafe rix* biej(rjb* seq)
	{
		return (rix*)seq;
	}

	internal static unsafe riz* biek(rjb* seq)
	{
		return (riz*)((byte*)seq + 4);
	}

	internal static unsafe qqm* biel(qqn* expr2)
	{
		return *(qqm**)expr2;
	}

	internal static unsafe qzt* bieq(rmq* seq)
	{
		return (qzt*)seq;
	}

	internal static unsafe ere* bier(erq* seq)
	{
		return (ere*)seq;
	}

	/// <summary>
	/// For a qqz, this loads the qqy pointer at offset 4, while biet/bifi return the qqz's own
	/// address typed as cpw.
	/// </summary>
	internal static unsafe qqy* bies(qqz* e)
	{
		return *(qqy**)((byte*)e + 4);
	}

	internal static unsafe cpw* biet(qqz* e)
	{
		return (cpw*)e;
	}

	/// <summary>
	/// Returns b. d is read twice, so it must point to a valid unused_type.
	/// </summary>
	internal static unsafe row* biew(crl* a, row* b, qqy* e, nil_* s, unused_type* d)
	{
		unused_type unused_type;
		unused_type unused_type2;
		unused_type unused_type3;
		unused_type unused_type5 = *d;
		unused_type2 = unused_type3;
		unused_type = *d;
		return b;
	}

	/// <summary>
	/// Packs the four parse arguments into consecutive 4-byte slots of a: first at 0, last at 4,
	/// context at 8 and skipper at 12. a therefore needs at least 16 bytes.
	/// </summary>
	internal static unsafe roy* biey(roy* a, cvk* first_, cvk* last_, fnl* context_, cvm* skipper_)
	{
		*(cvk**)a = first_;
		*(cvk**)((byte*)a + 4) = last_;
		*(fnl**)((byte*)a + 8) = context_;
		*(cvm**)((byte*)a + 12) = skipper_;
		return a;
	}

	/// <summary>
	/// Reads the single qrj pointer slot of a roz. bifa overwrites that slot and returns the roz.
	/// </summary>
	internal static unsafe qrj* biez(roz* a)
	{
		return *(qrj**)a;
	}

	internal static unsafe roz* bifa(roz* a, qrj* v)
	{
		*(qrj**)a = v;
		return a;
	}

	/// <summary>
	/// Ignores the int and returns v.
	/// </summary>
	internal static unsafe qrj* bifb(qrj* v, int __unnamed001)
	{
		return v;
	}

	/// <summary>
	/// Returns b. data is read twice and must be valid.
	/// </summary>
	internal static unsafe row* bifc(gyf.rky* a, row* b, qqy* expr, nil_* state, unused_type* data)
	{
		unused_type unused_type;
		unused_type unused_type2;
		unused_type unused_type3;
		unused_type unused_type5 = *data;
		unused_type2 = unused_type3;
		unused_type = *data;
		return b;
	}

	/// <summary>
	/// Returns b. data is read three times, so it must remain valid throughout.
	/// </summary>
	internal static unsafe rot* biff(hbl.rpe* a, rot* b, qqm* expr, rad* state, unused_type* data)
	{
		unused_type unused_type;
		unused_type unused_type2;
		unused_type unused_type3;
		unused_type unused_type4;
		unused_type unused_type5;
		unused_type unused_type6;
		unused_type unused_type8 = *data;
		unused_type5 = unused_type6;
		unused_type3 = *data;
		unused_type2 = unused_type4;
		unused_type = *data;
		return b;
	}

	internal static unsafe riz* bifg(rjb* s)
	{
		return (riz*)((byte*)s + 4);
	}

	internal static unsafe rix* bifh(rjb* s)
	{
		return (rix*)s;
	}

	internal static unsafe cpw* bifi(qqz* e)
	{
		return (cpw*)e;
	}

	internal static unsafe qqy* bifj(qqz* e)
	{
		return *(qqy**)((byte*)e + 4);
	}

	internal static unsafe qqn* bifn(qqn* a)
	{
		return a;
	}

	internal static unsafe qqz* bifq(qqz* a)
	{
		return a;
	}

	/// <summary>
	/// Treats the storage of e as an sbyte pointer slot and returns its address. The other
	/// arguments are ignored.
	/// </summary>
	internal static unsafe sbyte** bifu(rro* a, qrc* e, rmc* __unnamed001, default_actions* __unnamed002)
	{
		return (sbyte**)e;
	}

	/// <summary>
	/// Reads two ints from e, at offset 0 and offset 4, and passes them in that order to anue. For
	/// example, if e holds 3 then 7, the call is anue(3, 7).
	/// </summary>
	internal static unsafe ja* bifz(rqe* a, qrd* e, rmc* s, default_actions* d)
	{
		return anue(*(int*)e, *(int*)((byte*)e + 4));
	}

	/// <summary>
	/// Writes the same context layout as bibd, s at 0 and d at 4, but into b; the dno argument is
	/// ignored.
	/// </summary>
	internal static unsafe rmb* bigb(rsy* a, rmb* b, dno* __unnamed000, rmc* s, default_actions* d)
	{
		*(rmc**)b = s;
		*(default_actions**)((byte*)b + 4) = d;
		return b;
	}

	internal static unsafe rsi* bigc(rrp* a, dno* e, rmc* __unnamed001, default_actions* __unnamed002)
	{
		return (rsi*)e;
	}

	/// <summary>
	/// Loads the ja pointer stored at the start of e.
	/// </summary>
	internal static unsafe ja* bigd(rrn* a, qta* e, rmc* __unnamed001, default_actions* __unnamed002)
	{
		return *(ja**)e;
	}

	/// <summary>
	/// Returns the rmc slot (offset 0) of the context s, matching bihi.
	/// </summary>
	internal static unsafe rmc* bige(rtd* a, rsi* e, rmb* s, default_actions* d)
	{
		return *(rmc**)s;
	}

	/// <summary>
	/// Returns b. bigg below returns the state s in the same way.
	/// </summary>
	internal static unsafe rsi* bigf(rtl* a, rsi* b, rsi* e, rmb* s, default_actions* d)
	{
		return b;
	}

	internal static unsafe rmb* bigg(rij* a, rsi* __unnamed000, rmb* s, default_actions* __unnamed002)
	{
		return s;
	}

	internal static unsafe qvz* bigj(qvz* v)
	{
		return v;
	}

	internal static unsafe qox* bigl(qox* v)
	{
		return v;
	}

	internal static unsafe qwa* bign(qwa* v)
	{
		return v;
	}

	internal static unsafe qwb* bigp(qwb* v)
	{
		return v;
	}

	internal static unsafe qwc* bigr(qwc* v)
	{
		return v;
	}

	/// <summary>
	/// Loads the unused_type pointer from the first slot of a dbv.
	/// </summary>
	internal static unsafe unused_type* bigt(dbv* seq)
	{
		return *(unused_type**)seq;
	}

	/// <summary>
	/// Forwards a directly supplied attribute to bilw with a default gy, skipping the context
	/// unpacking that bibf performs.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool bigu(qwl* a, cvk* first, cvk* last, dbj* context, cvm* skipper, unused_type* attr_)
	{
		gy gy = default(gy);
		return bilw(a, first, last, context, skipper, attr_, gy);
	}

	internal static unsafe ScriptTree* bigv(qyf* seq)
	{
		return *(ScriptTree**)seq;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool bigx(qwf* a, cvk* first, cvk* last, dbj* context, cvm* skipper, unused_type* attr_)
	{
		gy gy = default(gy);
		return bilz(a, first, last, context, skipper, attr_, gy);
	}

	internal static unsafe th* bigy(fno* seq)
	{
		return *(th**)seq;
	}

	internal static unsafe qzt* bihc(rmq* seq)
	{
		return (qzt*)seq;
	}

	internal static unsafe ere* bihd(erq* seq)
	{
		return (ere*)seq;
	}

	/// <summary>
	/// Loads the cfl pointer at offset 0. bihk does the same for a qqm, and bihm reads that qqm's
	/// dop pointer at offset 4.
	/// </summary>
	internal static unsafe cfl* bihe(qqy* expr2)
	{
		return *(cfl**)expr2;
	}

	/// <summary>
	/// Returns b. d must be dereferenceable, as in bihl and bihn.
	/// </summary>
	internal static unsafe rtn* bihf(crl* a, rtn* b, cfl* e, nil_* s, unused_type* d)
	{
		unused_type unused_type;
		unused_type unused_type2;
		unused_type unused_type3 = *d;
		unused_type = unused_type2;
		return b;
	}

	/// <summary>
	/// Returns a without storing car; biho and bihp do the same with their arguments.
	/// </summary>
	internal static unsafe rto* bihg(rto* a, rtn* car)
	{
		return a;
	}

	/// <summary>
	/// Returns b after reading *modifiers; bihq follows the same rule.
	/// </summary>
	internal static unsafe row* bihh(gyn* a, row* b, rto* elements, unused_type* modifiers)
	{
		unused_type unused_type = *modifiers;
		return b;
	}

	/// <summary>
	/// bihi and bihj read back the two slots written by bibd or bigb: rmc at offset 0 and
	/// default_actions at offset 4.
	/// </summary>
	internal static unsafe rmc* bihi(rmb* ctx)
	{
		return *(rmc**)ctx;
	}

	internal static unsafe default_actions* bihj(rmb* ctx)
	{
		return *(default_actions**)((byte*)ctx + 4);
	}

	internal static unsafe cfl* bihk(qqm* e)
	{
		return *(cfl**)e;
	}

	internal static unsafe rtn* bihl(crl* a, rtn* b, cfl* e, rad* s, unused_type* d)
	{
		unused_type unused_type;
		unused_type unused_type2;
		unused_type unused_type3 = *d;
		unused_type = unused_type2;
		return b;
	}

	internal static unsafe dop* bihm(qqm* e)
	{
		return *(dop**)((byte*)e + 4);
	}

	internal static unsafe eol_parser* bihn(crl* a, eol_parser* b, dop* e, rad* s, unused_type* d)
	{
		unused_type unused_type;
		unused_type unused_type2;
		unused_type unused_type3 = *d;
		unused_type = unused_type2;
		return b;
	}

	internal static unsafe rad* biho(rad* a, eol_parser* car)
	{
		return a;
	}

	internal static unsafe rtp* bihp(rtp* a, rtn* car, rad* cdr)
	{
		return a;
	}

	internal static unsafe rot* bihq(hch* a, rot* b, rtp* elements, unused_type* modifiers)
	{
		unused_type unused_type = *modifiers;
		return b;
	}

	/// <summary>
	/// Same offsets as bifg and bifh; the trailing ceg or mr value only selects the overload.
	/// </summary>
	internal static unsafe riz* bihr(rjb* s, ceg __unnamed001)
	{
		return (riz*)((byte*)s + 4);
	}

	internal static unsafe rix* bihs(rjb* s, mr __unnamed001)
	{
		return (rix*)s;
	}

	internal static unsafe rot* biht(rov* seq)
	{
		return (rot*)seq;
	}

	/// <summary>
	/// A qow holds a qri at offset 0 and a qzq starting 24 bytes in. Since bihy adds 20,
	/// bihy(bihu(e)) is the qrc at e plus 20 bytes.
	/// </summary>
	internal static unsafe qri* bihu(qow* e)
	{
		return (qri*)e;
	}

	internal static unsafe qzq* bihv(qow* e)
	{
		return (qzq*)((byte*)e + 24);
	}

	/// <summary>
	/// The qrh shares the qri's address, and bihz also keeps that same address as qrf. So
	/// bihz(bihx(bihu(e))) is e itself.
	/// </summary>
	internal static unsafe qrh* bihx(qri* e)
	{
		return (qrh*)e;
	}

	internal static unsafe qrc* bihy(qri* e)
	{
		return (qrc*)((byte*)e + 20);
	}

	internal static unsafe qrf* bihz(qrh* e)
	{
		return (qrf*)e;
	}
}
