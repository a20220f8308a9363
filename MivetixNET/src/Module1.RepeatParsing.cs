/*
 * Helpers on Module1 that work on Boost.Spirit Qi, Fusion and Proto types and on
 * AST.RepeatStatement values through raw pointers, with every address stored or read as a 32-bit
 * int slot. Most methods either store an address into a struct's first slot, or read that address
 * back and add a fixed byte offset: 1, 4, 12 or 16. Parser state is packed by blfo into four
 * consecutive slots (first, last, context, skipper), and blgc, blfl and blde unpack it in the same
 * order. The twc form adds a fifth slot for the attribute, and blnc fills five slots directly.
 * blgc and blfl negate what blge and blfs return, and blfu and blfw run those checks over one or
 * two components. The remaining members return an argument unchanged, read a child from the first
 * or second slot of an expression, copy one byte, or forward to another helper.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

using std;
using t107 = boost;
using t110 = boost.spirit.qi;
using t112 = boost.spirit.qi.detail;
using t113 = boost.fusion;
using t115 = boost.spirit.unused_type;
using t117 = boost.mpl;
using t118 = boost.spirit.detail;
using t119 = boost.spirit.classic;
using t120 = boost.spirit.dbj;
using t122 = boost.proto.domainns_.coo;
using t126 = boost.spirit.qi.detail;
using t128 = boost.proto;
using t130 = boost.detail.function;
using t131 = boost.detail;
using qi = boost.spirit.qi;
using AST = Mivetix.AST;

using boost;
using boost.spirit;

internal partial class Module1
{
	/// <summary>
	/// Declared extern with the Unmanaged and PreserveSig options, so there is no body here; this
	/// overload takes a pointer and a 32-bit size, and the next one takes only the pointer.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void delete(void* p0, uint p1);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void delete(void* p0);

	/// <summary>
	/// Stores the address held in i's first slot plus 4 bytes into self, so an i holding 0x1000
	/// leaves 0x1004 in self; blcp does exactly the same.
	/// </summary>
	internal unsafe static t113.uds* blcl(t113.uds* self, t113.udj* i)
	{
		*(int*)self = *(int*)i + 4;
		return self;
	}

	/// <summary>
	/// Saves the context pointer itself as a 32-bit value, not the data it points to.
	/// </summary>
	internal unsafe static t118.tvz* blco(t118.tvz* self, uap* context_)
	{
		*(int*)self = (int)context_;
		return self;
	}

	internal unsafe static t113.uds* blcp(t113.uds* self, t113.udj* i)
	{
		*(int*)self = *(int*)i + 4;
		return self;
	}

	/// <summary>
	/// Reinterprets the same address as another type; nothing is read or copied.
	/// </summary>
	internal unsafe static t113.udj* blcq(t113.udr* self)
	{
		return (t113.udj*)self;
	}

	/// <summary>
	/// Reads the address stored in i's first slot and returns it as a qi.cuv pointer.
	/// </summary>
	internal unsafe static qi.cuv* blcr(t113.ucv* i)
	{
		return (qi.cuv*)(*(int*)i);
	}

	internal unsafe static t113.uds* blcs(t113.uds* self, t113.txz* in_cons)
	{
		*(int*)self = (int)in_cons;
		return self;
	}

	/// <summary>
	/// Returns the pointer stored at i, not i itself; bldo does the same.
	/// </summary>
	internal unsafe static int* blcv(t113.ubs* i)
	{
		return *(int**)i;
	}

	/// <summary>
	/// Copies one address slot from i into self and returns self so the call can be nested; bldn,
	/// bleo and the later ubx copiers follow this pattern.
	/// </summary>
	internal unsafe static t113.ucw* blcw(t113.ucw* self, t113.ubs* i)
	{
		*(int*)self = *(int*)i;
		return self;
	}

	/// <summary>
	/// Returns the address held in i plus 16 bytes. If bldq filled i from a statement at 0x1000,
	/// the result is 0x1010, the same address blev computes directly from that statement; bldt and
	/// blep repeat this.
	/// </summary>
	internal unsafe static AST.ExpressionNode* blce(t113.ucw* i, t117.hb tag)
	{
		return (AST.ExpressionNode*)(*(int*)i + 16);
	}

	/// <summary>
	/// Copies the single address slot from i; the tag argument is never read and only selects this
	/// overload.
	/// </summary>
	internal unsafe static t113.udk* blch(t113.udk* self, t113.ucw* i, t117.hb tag)
	{
		*(int*)self = *(int*)i;
		return self;
	}

	/// <summary>
	/// Returns self unchanged without reading i; the overload with a gy tag behaves the same, as do
	/// bleb and bley.
	/// </summary>
	internal unsafe static t115.unused_type* blcy(t115.unused_type* self, t113.udk* i)
	{
		return self;
	}

	internal unsafe static qi.eoh* blcz(t113.udj* i)
	{
		return (qi.eoh*)(*(int*)i);
	}

	/// <summary>
	/// Adds 4 bytes to the address held in i. With i filled by bleu from a statement at 0x1000,
	/// this gives 0x1004, which matches blfj; bldx, blfe and blfi compute the same.
	/// </summary>
	internal unsafe static th* bldc(t113.udk* i)
	{
		return (th*)(*(int*)i + 4);
	}

	internal unsafe static qi.njc* bldd(t113.udw* i)
	{
		return (qi.njc*)(*(int*)i);
	}

	/// <summary>
	/// Unpacks first, last, context and skipper from slots 0 to 3 of self, in the layout blfo
	/// writes, and hands them with attr to blfm. The value blfm returns is dropped, and false is
	/// returned in every case.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool blde(t126.tvy* self, qi.njc* component, th* attr)
	{
		t117.hb tag = default(t117.hb);
		blfm((qi.eik*)component, (t119.cvk*)(*(int*)self), (t119.cvk*)(*((int*)self + 1L)), (uap*)(*((int*)self + 2L)), (qi.cvm*)(*((int*)self + 3L)), attr, tag);
		return false;
	}

	/// <summary>
	/// Stores i's address plus 12 bytes, so 0x1000 becomes 0x100C; bldi is identical.
	/// </summary>
	internal unsafe static t113.pxr* bldf(t113.pxr* self, t113.uds* i)
	{
		*(int*)self = *(int*)i + 12;
		return self;
	}

	internal unsafe static t113.ubx* bldg(t113.ubx* self, t113.udk* i)
	{
		*(int*)self = *(int*)i;
		return self;
	}

	internal unsafe static t113.pxr* bldi(t113.pxr* self, t113.uds* i)
	{
		*(int*)self = *(int*)i + 12;
		return self;
	}

	internal unsafe static t113.uds* bldl(t113.udw* self)
	{
		return (t113.uds*)self;
	}

	internal unsafe static qi.eoh* bldm(t113.udj* i)
	{
		return (qi.eoh*)(*(int*)i);
	}

	internal unsafe static t113.ucw* bldn(t113.ucw* self, t113.ubs* it)
	{
		*(int*)self = *(int*)it;
		return self;
	}

	internal unsafe static int* bldo(t113.ubs* it)
	{
		return *(int**)it;
	}

	/// <summary>
	/// Only f's slot is copied into self; l is never read.
	/// </summary>
	internal unsafe static t113.deq* bldp(t113.deq* self, t113.uec* f, t113.ued* l)
	{
		*(int*)self = *(int*)f;
		return self;
	}

	/// <summary>
	/// Stores the statement's own start address, so later reads through self (blce, bldt) offset
	/// from the start of the statement; tag is not read.
	/// </summary>
	internal unsafe static t113.ucw* bldq(t113.ucw* self, AST.RepeatStatement* in_seq, int tag)
	{
		*(int*)self = (int)in_seq;
		return self;
	}

	internal unsafe static int* bldr(AST.RepeatStatement* seq)
	{
		return (int*)seq;
	}

	/// <summary>
	/// Returns self without reading first or last.
	/// </summary>
	internal unsafe static t113.nil_* blds(t113.nil_* self, t113.ued* first, t113.ued* last)
	{
		return self;
	}

	internal unsafe static AST.ExpressionNode* bldt(t113.ucw* i)
	{
		return (AST.ExpressionNode*)(*(int*)i + 16);
	}

	internal unsafe static t113.udk* bldu(t113.udk* self, t113.ucw* i)
	{
		*(int*)self = *(int*)i;
		return self;
	}

	internal unsafe static t115.unused_type* blcy(t115.unused_type* self, t113.udk* i, t117.gy tag)
	{
		return self;
	}

	internal unsafe static th* bldx(t113.udk* i)
	{
		return (th*)(*(int*)i + 4);
	}

	internal unsafe static qi.njc* bldy(t113.uds* i)
	{
		return (qi.njc*)(*(int*)i);
	}

	/// <summary>
	/// Forwards its arguments to blfm with a default tag and returns true whatever blfm returns;
	/// blex behaves the same with an extra ignored tag parameter.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool bldz(qi.njc* self, t119.cvk* first, t119.cvk* last, uap* context, qi.cvm* skipper, th* attr_)
	{
		t117.hb tag = default(t117.hb);
		blfm((qi.eik*)self, first, last, context, skipper, attr_, tag);
		return true;
	}

	internal unsafe static t113.ubx* blea(t113.ubx* self, t113.udk* i)
	{
		*(int*)self = *(int*)i;
		return self;
	}

	internal unsafe static t115.unused_type* bleb(t115.unused_type* self, t113.ubx* i)
	{
		return self;
	}

	/// <summary>
	/// Returns false without reading any argument.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool bled(t113.ceq* first, t113.ubx* firstIt, t113.ceq* last, t113.ubx* lastIt, t126.tvy* f, t117.hb tag)
	{
		return false;
	}

	/// <summary>
	/// Reads the address in i's first slot as an hv pointer; blfa and blfb do the same for uec.
	/// </summary>
	internal unsafe static hv* bleg(t113.uen* i)
	{
		return (hv*)(*(int*)i);
	}

	internal unsafe static qi.njc* blej(t113.uds* i)
	{
		return (qi.njc*)(*(int*)i);
	}

	internal unsafe static t113.uec* blel(t113.uen* self)
	{
		return (t113.uec*)self;
	}

	internal unsafe static t113.udk* bleo(t113.udk* self, t113.ucw* it)
	{
		*(int*)self = *(int*)it;
		return self;
	}

	internal unsafe static AST.ExpressionNode* blep(t113.ucw* it)
	{
		return (AST.ExpressionNode*)(*(int*)it + 16);
	}

	/// <summary>
	/// Copies one 32-bit slot from source into target and returns target; the target comes second
	/// here, unlike the self-first methods above. blet does the same for dfq.
	/// </summary>
	internal unsafe static t113.dfp* bles(t113.udt* source, t113.dfp* target)
	{
		*(int*)target = *(int*)source;
		return target;
	}

	internal unsafe static t113.dfq* blet(t113.udt* source, t113.dfq* target)
	{
		*(int*)target = *(int*)source;
		return target;
	}

	internal unsafe static t113.udk* bleu(t113.udk* self, AST.RepeatStatement* in_seq, int tag)
	{
		*(int*)self = (int)in_seq;
		return self;
	}

	/// <summary>
	/// The arithmetic is on an int pointer, so adding 4 moves 16 bytes: a statement at 0x1000 gives
	/// 0x1010.
	/// </summary>
	internal unsafe static AST.ExpressionNode* blev(AST.RepeatStatement* seq)
	{
		return (AST.ExpressionNode*)((int*)seq + 4L);
	}

	internal unsafe static th* bldx(t113.udk* i, t117.hb tag)
	{
		return (th*)(*(int*)i + 4);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool blex(qi.njc* self, t119.cvk* first, t119.cvk* last, uap* context, qi.cvm* skipper, th* attr_, t117.hb unusedTag)
	{
		t117.hb tag = default(t117.hb);
		blfm((qi.eik*)self, first, last, context, skipper, attr_, tag);
		return true;
	}

	internal unsafe static t113.ubx* blea(t113.ubx* self, t113.udk* i, t117.hb tag)
	{
		*(int*)self = *(int*)i;
		return self;
	}

	internal unsafe static t115.unused_type* bley(t115.unused_type* self, t113.ubx* i)
	{
		return self;
	}

	internal unsafe static hv* blfa(t113.uec* i)
	{
		return (hv*)(*(int*)i);
	}

	internal unsafe static hv* blfb(t113.uec* i)
	{
		return (hv*)(*(int*)i);
	}

	/// <summary>
	/// Returns x unchanged without reading self; blfk does the same with its tag.
	/// </summary>
	internal unsafe static hv* blfc(t118.tvz* self, hv* x)
	{
		return x;
	}

	internal unsafe static th* blfe(t113.udk* i)
	{
		return (th*)(*(int*)i + 4);
	}

	/// <summary>
	/// Unlike bldz and blex, this passes blfm's own result back to the caller.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool blff(qi.eik* self, t119.cvk* first, t119.cvk* last, uap* context, qi.cvm* skipper, th* attr_)
	{
		t117.hb tag = default(t117.hb);
		return blfm(self, first, last, context, skipper, attr_, tag);
	}

	internal unsafe static t113.ubx* blfg(t113.ubx* self, t113.udk* i)
	{
		*(int*)self = *(int*)i;
		return self;
	}

	internal unsafe static t115.unused_type* bley(t115.unused_type* self, t113.ubx* i, t117.gy tag)
	{
		return self;
	}

	internal unsafe static t113.ubx* blfh(t113.ubx* self, t113.udk* it)
	{
		*(int*)self = *(int*)it;
		return self;
	}

	internal unsafe static th* blfi(t113.udk* it)
	{
		return (th*)(*(int*)it + 4);
	}

	/// <summary>
	/// Adding 1 to an int pointer moves 4 bytes, so a statement at 0x1000 gives 0x1004, the address
	/// bldx and blfi derive from a udk filled by bleu.
	/// </summary>
	internal unsafe static th* blfj(AST.RepeatStatement* seq)
	{
		return (th*)((int*)seq + 1L);
	}

	internal unsafe static hv* blfk(t118.tvz* self, hv* val, t117.hb tag)
	{
		return val;
	}

	/// <summary>
	/// Reads the four parser slots in the order blfo stores them and returns the negation of blfs.
	/// A true result therefore means blfs reported false for the value held in component's first
	/// slot.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool blfl(t126.tvy* self, qi.epy* component, t115.unused_type* attr)
	{
		t119.cvk* first;
		t119.cvk* last;
		uap* context;
		qi.cvm* skipper;
		skipper = (qi.cvm*)(*((int*)self + 3L));
		context = (uap*)(*((int*)self + 2L));
		last = (t119.cvk*)(*((int*)self + 1L));
		first = (t119.cvk*)(*(int*)self);
		return (!blfs(*(int*)component, first, last, context, skipper, attr));
	}

	/// <summary>
	/// Returns blfs's result without the negation that blfl applies.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool blfn(qi.epy* self, t119.cvk* first, t119.cvk* last, uap* context, qi.cvm* skipper, t115.unused_type* attr_)
	{
		return blfs(*(int*)self, first, last, context, skipper, attr_);
	}

	/// <summary>
	/// Packs the four parser arguments as 32-bit values into slots 0 to 3. blgc, blfl and blde read
	/// them back by position, so this order must stay the same on both sides.
	/// </summary>
	internal unsafe static t126.tvy* blfo(t126.tvy* self, t119.cvk* first, t119.cvk* last, uap* context, qi.cvm* skipper)
	{
		*(int*)self = (int)first;
		*((int*)self + 1L) = (int)last;
		*((int*)self + 2L) = (int)context;
		*((int*)self + 3L) = (int)skipper;
		return self;
	}

	/// <summary>
	/// Checks the component in first's slot and then the one 4 bytes after it. If blgc returns true
	/// for the first, true is returned at once and the second is never tried. Otherwise the result
	/// of blfy on the second is returned, so false comes back only when neither check returns true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool blfu(t113.flo* first, t113.ceq* last, t112.twc* f, t117.gy tag)
	{
		qi.ere* item = (qi.ere*)(*(int*)first);
		qi.eoh* item2;
		// The attribute handed to blgc is the fifth int slot of f, the one that follows the four
		// parser slots.
		if (!blgc((t126.tvy*)f, item, (th*)(*((int*)f + 4L))))
		{
			item2 = (qi.eoh*)(*(int*)first + 4);
			if (!blfy(f, item2))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Same as calling blgc with f's fifth slot as the attribute; blfx and blga repeat this with a
	/// tag parameter.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool blfv(t112.twc* self, qi.ere* component)
	{
		return blgc((t126.tvy*)self, component, (th*)(*((int*)self + 4L)));
	}

	/// <summary>
	/// Returns blfy's result for the single component held in first's slot.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool blfw(t113.fmy* first, t113.ceq* last, t112.twc* f, t117.gy tag)
	{
		bool _boost;
		qi.eoh* item = (qi.eoh*)(*(int*)first);
		if (!blfy(f, item))
		{
			_boost = false;
		}
		else
		{
			_boost = true;
		}
		return _boost;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool blfx(t112.twc* self, qi.ere* component, t117.hb tag)
	{
		return blgc((t126.tvy*)self, component, (th*)(*((int*)self + 4L)));
	}

	/// <summary>
	/// Returns false without reading any argument.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool blfz(t113.ceq* first, t113.ceq* last, t112.twc* f, t117.hb tag)
	{
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool blga(t112.twc* self, qi.ere* component, t117.hb tag)
	{
		return blgc((t126.tvy*)self, component, (th*)(*((int*)self + 4L)));
	}

	/// <summary>
	/// Unpacks the same four slots as blfl and returns true only when blge returns false for the
	/// value in component's first slot.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool blgc(t126.tvy* self, qi.ere* component, th* attr)
	{
		t119.cvk* first;
		t119.cvk* last;
		uap* context;
		qi.cvm* skipper;
		skipper = (qi.cvm*)(*((int*)self + 3L));
		context = (uap*)(*((int*)self + 2L));
		last = (t119.cvk*)(*((int*)self + 1L));
		first = (t119.cvk*)(*(int*)self);
		return (!blge(*(int*)component, first, last, context, skipper, attr));
	}

	/// <summary>
	/// Passes blge's result through without negating it.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool blgd(qi.ere* self, t119.cvk* first, t119.cvk* last, uap* context, qi.cvm* skipper, th* attr_)
	{
		return blge(*(int*)self, first, last, context, skipper, attr_);
	}

	/// <summary>
	/// Placement form that returns the given address and allocates nothing; the matching delete
	/// below does nothing, so the caller owns the storage.
	/// </summary>
	internal unsafe static void* @new(uint size, void* _Where, bt.__clr_placement_new_t placement)
	{
		return _Where;
	}

	internal unsafe static void delete(void* pointer, void* where, bt.__clr_placement_new_t placement)
	{
	}

	/// <summary>
	/// Writes zero into the first slot; blht does the same for dbt.
	/// </summary>
	internal unsafe static t107.nch* blhp(t107.nch* self)
	{
		*(int*)self = 0;
		return self;
	}

	/// <summary>
	/// Stores the subject's address in the first slot of the skipper struct.
	/// </summary>
	internal unsafe static qi.cvm* blhs(qi.cvm* self, qi.daz* subject)
	{
		*(int*)self = (int)subject;
		return self;
	}

	internal unsafe static t107.dbt* blht(t107.dbt* self)
	{
		*(int*)self = 0;
		return self;
	}

	internal unsafe static t107.dax* blhu(t107.dax* self, qi.daz* t)
	{
		*(int*)self = (int)t;
		return self;
	}

	/// <summary>
	/// Delegates the work to blip with a default tag and returns self so the call can be chained.
	/// </summary>
	internal unsafe static qi.daz* blia(qi.daz* self, t128.exprns_.uhw* expr)
	{
		t117.hb tag = default(t117.hb);
		blip(self, expr, tag);
		return self;
	}

	internal unsafe static qi.daz* blic(qi.daz* v)
	{
		return v;
	}

	/// <summary>
	/// Reads the stored address; blie writes it and returns self.
	/// </summary>
	internal unsafe static qi.daz* blid(t131.uhx* self)
	{
		return (qi.daz*)(*(int*)self);
	}

	internal unsafe static t131.uhx* blie(t131.uhx* self, qi.daz* v)
	{
		*(int*)self = (int)v;
		return self;
	}

	internal unsafe static qi.daz* blif(qi.daz* v, int tag)
	{
		return v;
	}

	/// <summary>
	/// These return the expression pointer unchanged without reading self; blim through bliv and
	/// the later bllb, bllc, blme, blmf and blmo behave the same way.
	/// </summary>
	internal unsafe static t128.exprns_.uhv* blil(t122.uih* self, t128.exprns_.uhv* e)
	{
		return e;
	}

	internal unsafe static t128.exprns_.uhu* blim(t122.uig* self, t128.exprns_.uhu* e)
	{
		return e;
	}

	internal unsafe static t128.exprns_.uht* blin(t122.uif* self, t128.exprns_.uht* e)
	{
		return e;
	}

	internal unsafe static t128.exprns_.uhs* blio(t122.uie* self, t128.exprns_.uhs* e)
	{
		return e;
	}

	internal unsafe static t128.exprns_.uhw* blir(t128.default_generator* self, t128.exprns_.uhw* e)
	{
		return e;
	}

	internal unsafe static t128.exprns_.uhv* blis(t128.default_generator* self, t128.exprns_.uhv* e)
	{
		return e;
	}

	internal unsafe static t128.exprns_.uhu* blit(t128.default_generator* self, t128.exprns_.uhu* e)
	{
		return e;
	}

	internal unsafe static t128.exprns_.uht* bliu(t128.default_generator* self, t128.exprns_.uht* e)
	{
		return e;
	}

	internal unsafe static t128.exprns_.uhs* bliv(t128.default_generator* self, t128.exprns_.uhs* e)
	{
		return e;
	}

	internal unsafe static qi.uiq* blji(qi.uiq* self, t128.exprns_.uhw* expr, t115.unused_type modifiers)
	{
		t117.hb tag = default(t117.hb);
		bljo(self, expr, modifiers, tag);
		return self;
	}

	/// <summary>
	/// Returns result unchanged and reads none of the other arguments; blka, blld, bllj and blmq
	/// follow this pattern.
	/// </summary>
	internal unsafe static t113.nil_* bljv(t128.cto.ukp* self, t113.nil_* result, t128.exprns_.uhw* expr, t117.void_* state, t115.unused_type* data)
	{
		return result;
	}

	internal unsafe static t113.uit* blka(t128._state.ulm* self, t128.exprns_.uhs* expr, t113.uit* s, t115.unused_type* data)
	{
		return s;
	}

	/// <summary>
	/// Returns the expression's second slot as a uhv pointer, while blkg reads the first slot as
	/// uhs; blkx and blku repeat these.
	/// </summary>
	internal unsafe static t128.exprns_.uhv* blkf(t128.exprns_.uhw* e)
	{
		return (t128.exprns_.uhv*)(*((int*)e + 1L));
	}

	internal unsafe static t128.exprns_.uhs* blkg(t128.exprns_.uhw* e)
	{
		return (t128.exprns_.uhs*)(*(int*)e);
	}

	/// <summary>
	/// Returns the second slot of e, while blki returns the first; blkw and blkv repeat these.
	/// </summary>
	internal unsafe static t128.exprns_.gmp* blkh(t128.exprns_.uhs* e)
	{
		return (t128.exprns_.gmp*)(*((int*)e + 1L));
	}

	internal unsafe static t128.exprns_.gmp* blki(t128.exprns_.uhs* e)
	{
		return (t128.exprns_.gmp*)(*(int*)e);
	}

	/// <summary>
	/// Copies a single byte from e into result. d is dereferenced into a local copy but not used
	/// otherwise; blkn, blkr, blks, bllt, blly, blna and blng do the same.
	/// </summary>
	internal unsafe static qi.cux* blkl(t128.crl* self, qi.cux* result, t128.exprns_.gmp* e, t113.uis* s, t115.unused_type* d)
	{
		t115.unused_type unused_type = *d;
		*(sbyte*)result = *(sbyte*)e;
		return result;
	}

	internal unsafe static qi.cux* blkn(t128.crl* self, qi.cux* result, t128.exprns_.gmp* e, t113.uit* s, t115.unused_type* d)
	{
		t115.unused_type unused_type = *d;
		*(sbyte*)result = *(sbyte*)e;
		return result;
	}

	internal unsafe static qi.cux* blkr(t118.ult* self, qi.cux* result, t128.exprns_.gmp* expr, t113.uit* state, t115.unused_type* data)
	{
		t115.unused_type unused_type = *data;
		*(sbyte*)result = *(sbyte*)expr;
		return result;
	}

	internal unsafe static qi.cux* blks(t118.ulu* self, qi.cux* result, t128.exprns_.gmp* expr, t113.uis* state, t115.unused_type* data)
	{
		t115.unused_type unused_type = *data;
		*(sbyte*)result = *(sbyte*)expr;
		return result;
	}

	internal unsafe static t128.exprns_.uhs* blku(t128.exprns_.uhw* e)
	{
		return (t128.exprns_.uhs*)(*(int*)e);
	}

	internal unsafe static t128.exprns_.gmp* blkv(t128.exprns_.uhs* e)
	{
		return (t128.exprns_.gmp*)(*(int*)e);
	}

	internal unsafe static t128.exprns_.gmp* blkw(t128.exprns_.uhs* e)
	{
		return (t128.exprns_.gmp*)(*((int*)e + 1L));
	}

	internal unsafe static t128.exprns_.uhv* blkx(t128.exprns_.uhw* e)
	{
		return (t128.exprns_.uhv*)(*((int*)e + 1L));
	}

	/// <summary>
	/// Forwards the two buffers and the operation to bllf; the two overloads differ only in the tag
	/// type, which is not passed on.
	/// </summary>
	internal unsafe static void blkz(t130.function_buffer* in_buffer, t130.function_buffer* out_buffer, t130.functor_manager_operation_type op, t130.function_obj_tag tag)
	{
		bllf(in_buffer, out_buffer, op);
	}

	internal unsafe static t128.exprns_.uhw* bllb(t128.exprns_.uhw* self)
	{
		return self;
	}

	internal unsafe static t128.exprns_.uhs* bllc(t128.exprns_.uhs* self)
	{
		return self;
	}

	internal unsafe static void blkz(t130.function_buffer* in_buffer, t130.function_buffer* out_buffer, t130.functor_manager_operation_type op, t117.hb tag)
	{
		bllf(in_buffer, out_buffer, op);
	}

	internal unsafe static t113.nil_* blld(t128.cto.uks* self, t113.nil_* result, t128.exprns_.uhv* expr, t113.nil_* state, t115.unused_type* data)
	{
		return result;
	}

	internal unsafe static t113.rad* bllj(t128._state.ull* self, t128.exprns_.uhu* expr, t113.rad* s, t115.unused_type* data)
	{
		return s;
	}

	/// <summary>
	/// Returns the second slot of e as a dop pointer; bllq reads the first slot as uhu, and blmc
	/// and blmb repeat these.
	/// </summary>
	internal unsafe static t128.exprns_.dop* bllp(t128.exprns_.uhv* e)
	{
		return (t128.exprns_.dop*)(*((int*)e + 1L));
	}

	internal unsafe static t128.exprns_.uhu* bllq(t128.exprns_.uhv* e)
	{
		return (t128.exprns_.uhu*)(*(int*)e);
	}

	/// <summary>
	/// Returns the second slot of e as uht, while blls and bllz read the first slot.
	/// </summary>
	internal unsafe static t128.exprns_.uht* bllr(t128.exprns_.uhu* e)
	{
		return (t128.exprns_.uht*)(*((int*)e + 1L));
	}

	internal unsafe static t128.exprns_.gmp* blls(t128.exprns_.uhu* e)
	{
		return (t128.exprns_.gmp*)(*(int*)e);
	}

	internal unsafe static qi.cux* bllt(t128.crl* self, qi.cux* result, t128.exprns_.gmp* e, t113.uiy* s, t115.unused_type* d)
	{
		t115.unused_type unused_type = *d;
		*(sbyte*)result = *(sbyte*)e;
		return result;
	}

	internal unsafe static qi.cux* blly(t118.umr* self, qi.cux* result, t128.exprns_.gmp* expr, t113.uiy* state, t115.unused_type* data)
	{
		t115.unused_type unused_type = *data;
		*(sbyte*)result = *(sbyte*)expr;
		return result;
	}

	internal unsafe static t128.exprns_.gmp* bllz(t128.exprns_.uhu* e)
	{
		return (t128.exprns_.gmp*)(*(int*)e);
	}

	internal unsafe static t128.exprns_.uht* blma(t128.exprns_.uhu* e)
	{
		return (t128.exprns_.uht*)(*((int*)e + 1L));
	}

	internal unsafe static t128.exprns_.uhu* blmb(t128.exprns_.uhv* e)
	{
		return (t128.exprns_.uhu*)(*(int*)e);
	}

	internal unsafe static t128.exprns_.dop* blmc(t128.exprns_.uhv* e)
	{
		return (t128.exprns_.dop*)(*((int*)e + 1L));
	}

	internal unsafe static t128.exprns_.uhv* blme(t128.exprns_.uhv* self)
	{
		return self;
	}

	internal unsafe static t128.exprns_.uhu* blmf(t128.exprns_.uhu* self)
	{
		return self;
	}

	/// <summary>
	/// Reads the first slot of the expression as a uhs pointer.
	/// </summary>
	internal unsafe static t128.exprns_.uhs* blmh(t128.exprns_.uht* expr2)
	{
		return (t128.exprns_.uhs*)(*(int*)expr2);
	}

	internal unsafe static t128.exprns_.uht* blmo(t128.exprns_.uht* self)
	{
		return self;
	}

	internal unsafe static t113.nil_* blmq(t128.cto.ukt* self, t113.nil_* result, t128.exprns_.uhs* expr, t113.rad* state, t115.unused_type* data)
	{
		return result;
	}

	internal unsafe static t126.uip* blmv(t126.uip* v)
	{
		return v;
	}

	/// <summary>
	/// Reinterprets the umx address as qi.ujb without reading it; blnj, blnk and blnm do the same.
	/// </summary>
	internal unsafe static t110.ujb* blmz(t113.umx* seq)
	{
		return (qi.ujb*)seq;
	}

	internal unsafe static qi.cux* blna(t128.crl* self, qi.cux* result, t128.exprns_.gmp* e, t113.crd* s, t115.unused_type* d)
	{
		t115.unused_type unused_type = *d;
		*(sbyte*)result = *(sbyte*)e;
		return result;
	}

	/// <summary>
	/// Packs five values into slots 0 to 4 in the order first, last, context, skipper, attribute,
	/// one slot more than blfo.
	/// </summary>
	internal unsafe static t126.uhm* blnc(t126.uhm* self, t119.cvk* first_, t119.cvk* last_, t120* context_, t115.unused_type* skipper_, t115.unused_type* attr_)
	{
		*(int*)self = (int)first_;
		*((int*)self + 1L) = (int)last_;
		*((int*)self + 2L) = (int)context_;
		*((int*)self + 3L) = (int)skipper_;
		*((int*)self + 4L) = (int)attr_;
		return self;
	}

	/// <summary>
	/// Reads the stored address; blne writes it and returns self.
	/// </summary>
	internal unsafe static t126.uip* blnd(t131.unc* self)
	{
		return (t126.uip*)(*(int*)self);
	}

	internal unsafe static t131.unc* blne(t131.unc* self, t126.uip* v)
	{
		*(int*)self = (int)v;
		return self;
	}

	internal unsafe static t126.uip* blnf(t126.uip* v, int tag)
	{
		return v;
	}

	internal unsafe static qi.cux* blng(t118.une* self, qi.cux* result, t128.exprns_.gmp* expr, t113.crd* state, t115.unused_type* data)
	{
		t115.unused_type unused_type = *data;
		*(sbyte*)result = *(sbyte*)expr;
		return result;
	}

	internal unsafe static t110.ujb* blnj(t113.umx* seq)
	{
		return (qi.ujb*)seq;
	}

	internal unsafe static t110.ujb* blnk(t113.umx* s)
	{
		return (qi.ujb*)s;
	}

	internal unsafe static t110.ujb* blnm(t113.umx* s, t117.mr tag)
	{
		return (qi.ujb*)s;
	}

	/// <summary>
	/// Stores seq's address in self; blnr and blns do the same.
	/// </summary>
	internal unsafe static t113.unh* blnn(t113.unh* self, t113.uir* seq)
	{
		*(int*)self = (int)seq;
		return self;
	}

	/// <summary>
	/// Returns self without storing or reading seq; blnq behaves the same.
	/// </summary>
	internal unsafe static t113.ceq* blno(t113.ceq* self, t113.uir* seq)
	{
		return self;
	}

	internal unsafe static t113.ceq* blnq(t113.ceq* self, t113.uir* seq)
	{
		return self;
	}

	internal unsafe static t113.unh* blnr(t113.unh* self, t113.uir* t)
	{
		*(int*)self = (int)t;
		return self;
	}

	internal unsafe static t113.unh* blns(t113.unh* self, t113.uir* in_cons)
	{
		*(int*)self = (int)in_cons;
		return self;
	}

	internal unsafe static qi.cux* blnt(t113.unu* i)
	{
		return (qi.cux*)(*(int*)i);
	}

	/// <summary>
	/// Adds 1, not 4, to the stored address, so an i holding 0x2000 leaves 0x2001 in self; blnx,
	/// blod and blof step the same way.
	/// </summary>
	internal unsafe static t113.unv* blnv(t113.unv* self, t113.unh* i)
	{
		*(int*)self = *(int*)i + 1;
		return self;
	}

	internal unsafe static t113.unv* blnx(t113.unv* self, t113.unh* i)
	{
		*(int*)self = *(int*)i + 1;
		return self;
	}

	/// <summary>
	/// Reinterprets the same address as unh; nothing is copied.
	/// </summary>
	internal unsafe static t113.unh* blny(t113.unu* self)
	{
		return (t113.unh*)self;
	}

	internal unsafe static t113.unv* blnz(t113.unv* self, t113.uis* in_cons)
	{
		*(int*)self = (int)in_cons;
		return self;
	}

	/// <summary>
	/// Reads the address in i's first slot as a qi.cux pointer, as blnt and bloc do for their
	/// types.
	/// </summary>
	internal unsafe static qi.cux* bloa(t113.unh* i)
	{
		return (qi.cux*)(*(int*)i);
	}

	internal unsafe static qi.cux* bloc(t113.uoi* i)
	{
		return (qi.cux*)(*(int*)i);
	}

	internal unsafe static t113.uoj* blod(t113.uoj* self, t113.unv* i)
	{
		*(int*)self = *(int*)i + 1;
		return self;
	}

	/// <summary>
	/// Reads a qi.uiu pointer from first's slot and returns blot's result for it, using f and a
	/// default gy tag.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool bloe(t113.uoj* first, t113.ceq* last, t126.uhm* f, t117.gy tag)
	{
		qi.uiu* item = (qi.uiu*)(*(int*)first);
		t117.gy item2 = default(t117.gy);
		if (!blot(f, item, item2))
		{
			return false;
		}
		return true;
	}

	internal unsafe static t113.uoj* blof(t113.uoj* self, t113.unv* i)
	{
		*(int*)self = *(int*)i + 1;
		return self;
	}
}
