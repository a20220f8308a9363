/*
 * Most helpers here treat each record as a row of 4-byte slots, reading and writing pointers with
 * Unsafe.AsRef<int> at fixed offsets, so every layout assumes 4-byte pointers. The do-while record
 * is read at +4 (std.th) and +16 (ExpressionNode), either directly or through a one-slot fusion
 * iterator that holds the record's address. A parse binder holds first, last, context and skipper
 * at offsets 0, 4, 8 and 12. axhb fills these slots, and axgk and axlr read them back, so axhb
 * must run before either. The fws variant also keeps an attribute pointer at +16, which axjk,
 * axke, axks and axlh pass to axlr. Phoenix contexts are two-slot pairs: env at 0 and actions at
 * 4. The remaining helpers wrap C runtime character functions, step string iterators, or return an
 * argument unchanged or recast.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Copies the one pointer held by iterator it into a, so both now refer to the same sequence; a
	/// is returned for chaining.
	/// </summary>
	internal unsafe static boost.fusion.fzj* axgf(boost.fusion.fzj* a, boost.fusion.fza* it)
	{
		Unsafe.AsRef<int>((void*)a) = Unsafe.AsRef<int>((void*)it);
		return a;
	}

	/// <summary>
	/// Reads the sequence address stored in it and adds 4 as an integer, giving the record's member
	/// at +4. If it holds 0x1000, the result is 0x1004, the same address axgi returns for that
	/// record.
	/// </summary>
	internal unsafe static std.th* axgg(boost.fusion.fza* it)
	{
		return (std.th*)(Unsafe.AsRef<int>((void*)it) + 4);
	}

	/// <summary>
	/// Makes iterator a point at the start of the do-while record by storing the record's address
	/// in slot 0; the int argument is never read.
	/// </summary>
	internal unsafe static boost.fusion.fzj* axgh(boost.fusion.fzj* a, Mivetix.AST.DoWhileStatement* in_seq, int unused)
	{
		Unsafe.AsRef<int>((void*)a) = (int)in_seq;
		return a;
	}

	/// <summary>
	/// Returns the address 4 bytes into the record; axjr and axkl compute the same address, so the
	/// +4 offset must stay in step across all three.
	/// </summary>
	internal unsafe static std.th* axgi(Mivetix.AST.DoWhileStatement* seq)
	{
		return (std.th*)((nint)seq + 4);
	}

	/// <summary>
	/// Returns x unchanged and never reads a.
	/// </summary>
	internal unsafe static std.hv* axgj(boost.spirit.detail.fwp* a, std.hv* x)
	{
		return x;
	}

	/// <summary>
	/// Loads the binder's four slots in the order axhb writes them (first, last, context, skipper)
	/// and passes them to axha with the pointer stored in component. The result is inverted, so
	/// true means axha reported no match. For example, if axha returns false, axgk returns true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool axgk(boost.spirit.qi.detail.fwo* a, boost.spirit.qi.epy* component, boost.spirit.unused_type* attr)
	{
		return ((byte)((!axha(Unsafe.AsRef<int>((void*)component), (boost.spirit.classic.cvk*)Unsafe.AsRef<int>((void*)a), (boost.spirit.classic.cvk*)Unsafe.AsRef<int>((void*)((nint)checked((long)a + 4L))), (boost.spirit.fyh*)Unsafe.AsRef<int>((void*)((nint)checked((long)a + 8L))), (boost.spirit.qi.cvm*)Unsafe.AsRef<int>((void*)((nint)checked((long)a + 12L))), attr)) ? 1u : 0u)) != 0;
	}

	/// <summary>
	/// The default hb value only picks the axgr overload; it carries no data.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool axgl(boost.spirit.qi.eik* a, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.fyh* context, boost.spirit.qi.cvm* skipper, std.th* attr_)
	{
		return axgr(a, first, last, context, skipper, attr_, default(boost.mpl.hb));
	}

	/// <summary>
	/// Dereferences iterator i to get the record address and adds 16, giving the ExpressionNode
	/// member. axgt and axgy do the same; axgz, axjq and axkk apply +16 to the record directly.
	/// </summary>
	internal unsafe static Mivetix.AST.ExpressionNode* axga(boost.fusion.fzj* i, boost.mpl.hb tag)
	{
		return (Mivetix.AST.ExpressionNode*)(Unsafe.AsRef<int>((void*)i) + 16);
	}

	/// <summary>
	/// Unwraps the single pointer stored at the start of a and forwards it with the other arguments
	/// to axgu, returning its result as is.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool axgn(boost.spirit.qi.cuv* a, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.fyh* context, boost.spirit.qi.cvm* skipper, Mivetix.AST.ExpressionNode* attr_)
	{
		return axgu(Unsafe.AsRef<int>((void*)a), first, last, context, skipper, attr_);
	}

	/// <summary>
	/// Copies iterator i's pointer into a; tag is ignored. axgw and axgx perform the same
	/// single-slot copy.
	/// </summary>
	internal unsafe static boost.fusion.fyt* axgc(boost.fusion.fyt* a, boost.fusion.fzj* i, boost.mpl.hb tag)
	{
		Unsafe.AsRef<int>((void*)a) = Unsafe.AsRef<int>((void*)i);
		return a;
	}

	/// <summary>
	/// Returns val untouched; a and the tag are not read.
	/// </summary>
	internal unsafe static std.hv* axgp(boost.spirit.detail.fwp* a, std.hv* val, boost.mpl.hb tag)
	{
		return val;
	}

	/// <summary>
	/// Unlike axgk, this calls axha directly and does not invert the result, so here true comes
	/// straight from axha.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool axgq(boost.spirit.qi.epy* a, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.fyh* context, boost.spirit.qi.cvm* skipper, boost.spirit.unused_type* attr_)
	{
		return axha(Unsafe.AsRef<int>((void*)a), first, last, context, skipper, attr_);
	}

	internal unsafe static Mivetix.AST.ExpressionNode* axgt(boost.fusion.fzj* i)
	{
		return (Mivetix.AST.ExpressionNode*)(Unsafe.AsRef<int>((void*)i) + 16);
	}

	internal unsafe static boost.fusion.fyt* axgw(boost.fusion.fyt* a, boost.fusion.fzj* i)
	{
		Unsafe.AsRef<int>((void*)a) = Unsafe.AsRef<int>((void*)i);
		return a;
	}

	internal unsafe static boost.fusion.fyt* axgx(boost.fusion.fyt* a, boost.fusion.fzj* it)
	{
		Unsafe.AsRef<int>((void*)a) = Unsafe.AsRef<int>((void*)it);
		return a;
	}

	internal unsafe static Mivetix.AST.ExpressionNode* axgy(boost.fusion.fzj* it)
	{
		return (Mivetix.AST.ExpressionNode*)(Unsafe.AsRef<int>((void*)it) + 16);
	}

	/// <summary>
	/// Same +16 member as axga but taken from the record pointer itself, with no iterator in
	/// between.
	/// </summary>
	internal unsafe static Mivetix.AST.ExpressionNode* axgz(Mivetix.AST.DoWhileStatement* seq)
	{
		return (Mivetix.AST.ExpressionNode*)((nint)seq + 16);
	}

	/// <summary>
	/// Writes the binder slots in the fixed order first, last, context, skipper at 0/4/8/12. axgk
	/// and axlr read the same offsets, so moving a slot here would hand axha or axlt the wrong
	/// pointer. Each address is computed with a checked 64-bit addition before it is narrowed back
	/// to nint.
	/// </summary>
	internal unsafe static boost.spirit.qi.detail.fwo* axhb(boost.spirit.qi.detail.fwo* a, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.fyh* context, boost.spirit.qi.cvm* skipper)
	{
		Unsafe.AsRef<int>((void*)a) = (int)first;
		Unsafe.AsRef<int>((void*)((nint)checked((long)a + 4L))) = (int)last;
		Unsafe.AsRef<int>((void*)((nint)checked((long)a + 8L))) = (int)context;
		Unsafe.AsRef<int>((void*)((nint)checked((long)a + 12L))) = (int)skipper;
		return a;
	}

	/// <summary>
	/// Builds a two-slot phoenix context with env at 0 and actions at 4; axjn, axjo, axki, axkj,
	/// axkx, axky, axle and axlg read those same offsets.
	/// </summary>
	internal unsafe static boost.phoenix.gcw* axhe(boost.phoenix.gcw* a, boost.phoenix.gcx* env, boost.phoenix.default_actions* actions)
	{
		Unsafe.AsRef<int>((void*)a) = (int)env;
		Unsafe.AsRef<int>((void*)((nint)checked((long)a + 4L))) = (int)actions;
		return a;
	}

	/// <summary>
	/// Same env/actions pair as axhe, but for the gcy/gcz types; axjl, axjm, axkg, axkh, axkv,
	/// axkw, axld and axlf read it back.
	/// </summary>
	internal unsafe static boost.phoenix.gcy* axhg(boost.phoenix.gcy* a, boost.phoenix.gcz* env, boost.phoenix.default_actions* actions)
	{
		Unsafe.AsRef<int>((void*)a) = (int)env;
		Unsafe.AsRef<int>((void*)((nint)checked((long)a + 4L))) = (int)actions;
		return a;
	}

	/// <summary>
	/// Ignores a and expr and fills b exactly as axhg would, storing the state s at 0 and the
	/// actions d at 4.
	/// </summary>
	internal unsafe static boost.phoenix.gcy* axhv(boost.phoenix._context.gey* a, boost.phoenix.gcy* b, boost.phoenix.dms* expr, boost.phoenix.gcz* s, boost.phoenix.default_actions* d)
	{
		Unsafe.AsRef<int>((void*)b) = (int)s;
		Unsafe.AsRef<int>((void*)((nint)checked((long)b + 4L))) = (int)d;
		return b;
	}

	/// <summary>
	/// Only reinterprets the expression address as fdj; no memory is read.
	/// </summary>
	internal unsafe static boost.spirit.fdj* axhw(boost.proto._value.gfk* a, boost.phoenix.dms* e, boost.phoenix.gcz* state, boost.phoenix.default_actions* actions)
	{
		return (boost.spirit.fdj*)e;
	}

	internal unsafe static boost.mpl.edm* axhx(boost.proto.detail.fie.gfq* a, boost.proto.exprns_.eep* e, boost.phoenix.gcz* s, boost.phoenix.default_actions* d)
	{
		return (boost.mpl.edm*)e;
	}

	/// <summary>
	/// Mirror of axhv for the gcw context: s goes to slot 0 and d to slot 4.
	/// </summary>
	internal unsafe static boost.phoenix.gcw* axia(boost.phoenix._context.geu* a, boost.phoenix.gcw* b, boost.phoenix.dms* expr, boost.phoenix.gcx* s, boost.phoenix.default_actions* d)
	{
		Unsafe.AsRef<int>((void*)b) = (int)s;
		Unsafe.AsRef<int>((void*)((nint)checked((long)b + 4L))) = (int)d;
		return b;
	}

	internal unsafe static boost.spirit.fdj* axib(boost.proto._value.gfe* a, boost.phoenix.dms* e, boost.phoenix.gcx* state, boost.phoenix.default_actions* actions)
	{
		return (boost.spirit.fdj*)e;
	}

	internal unsafe static boost.mpl.ceg* axic(boost.proto.detail.fie.gfo* a, boost.proto.exprns_.eeo* e, boost.phoenix.gcx* s, boost.phoenix.default_actions* d)
	{
		return (boost.mpl.ceg*)e;
	}

	/// <summary>
	/// Returns the env pointer held in slot 0 of context s; e and d are unused.
	/// </summary>
	internal unsafe static boost.phoenix.gcz* axie(boost.proto.fio.ggh* a, boost.spirit.fdj* e, boost.phoenix.gcy* s, boost.phoenix.default_actions* d)
	{
		return (boost.phoenix.gcz*)Unsafe.AsRef<int>((void*)s);
	}

	/// <summary>
	/// Returns value as given; the other arguments are not read.
	/// </summary>
	internal unsafe static boost.spirit.fdj* axif(boost.proto.fjf.ggo* a, boost.spirit.fdj* value, boost.spirit.fdj* e, boost.phoenix.gcy* s, boost.phoenix.default_actions* d)
	{
		return value;
	}

	internal unsafe static boost.mpl.edm* axig(boost.proto.fjk.ggv* a, boost.proto.exprns_.eep* e, boost.phoenix.gcz* s, boost.phoenix.default_actions* d)
	{
		return (boost.mpl.edm*)e;
	}

	internal unsafe static boost.phoenix.gcx* axii(boost.proto.fio.gfz* a, boost.spirit.fdj* e, boost.phoenix.gcw* s, boost.phoenix.default_actions* d)
	{
		return (boost.phoenix.gcx*)Unsafe.AsRef<int>((void*)s);
	}

	internal unsafe static boost.spirit.fdj* axij(boost.proto.fjf.ggm* a, boost.spirit.fdj* value, boost.spirit.fdj* e, boost.phoenix.gcw* s, boost.phoenix.default_actions* d)
	{
		return value;
	}

	internal unsafe static boost.mpl.ceg* axik(boost.proto.fjk.ggr* a, boost.proto.exprns_.eeo* e, boost.phoenix.gcx* s, boost.phoenix.default_actions* d)
	{
		return (boost.mpl.ceg*)e;
	}

	/// <summary>
	/// Returns the state s unchanged, ignoring expr and actions.
	/// </summary>
	internal unsafe static boost.phoenix.gcy* axim(boost.proto._state.fya* a, boost.spirit.fdj* expr, boost.phoenix.gcy* s, boost.phoenix.default_actions* actions)
	{
		return s;
	}

	internal unsafe static boost.mpl.edm* axin(boost.proto._value.gfj* a, boost.proto.exprns_.ehx* e, boost.phoenix.gcz* state, boost.phoenix.default_actions* actions)
	{
		return (boost.mpl.edm*)e;
	}

	internal unsafe static boost.proto.exprns_.ehx* axio(boost.proto.fkc.ghi* a, boost.proto.exprns_.eep* e, boost.phoenix.gcz* state, boost.phoenix.default_actions* actions)
	{
		return (boost.proto.exprns_.ehx*)e;
	}

	/// <summary>
	/// Returns e's address plus one byte, recast as dkz, without reading memory. For example, e at
	/// 0x2000 yields 0x2001; axiv does the same for eeo.
	/// </summary>
	internal unsafe static boost.phoenix.dkz* axiq(boost.proto.fkh.ghm* a, boost.proto.exprns_.eep* e, boost.phoenix.gcz* state, boost.phoenix.default_actions* actions)
	{
		return (boost.phoenix.dkz*)((nint)e + 1);
	}

	internal unsafe static boost.phoenix.gcw* axir(boost.proto._state.fxw* a, boost.spirit.fdj* expr, boost.phoenix.gcw* s, boost.phoenix.default_actions* actions)
	{
		return s;
	}

	internal unsafe static boost.mpl.ceg* axis(boost.proto._value.gfd* a, boost.proto.exprns_.ehl* e, boost.phoenix.gcx* state, boost.phoenix.default_actions* actions)
	{
		return (boost.mpl.ceg*)e;
	}

	internal unsafe static boost.proto.exprns_.ehl* axit(boost.proto.fkc.ghg* a, boost.proto.exprns_.eeo* e, boost.phoenix.gcx* state, boost.phoenix.default_actions* actions)
	{
		return (boost.proto.exprns_.ehl*)e;
	}

	internal unsafe static boost.phoenix.dkz* axiv(boost.proto.fkh.ghk* a, boost.proto.exprns_.eeo* e, boost.phoenix.gcx* state, boost.phoenix.default_actions* actions)
	{
		return (boost.phoenix.dkz*)((nint)e + 1);
	}

	/// <summary>
	/// Same pair construction as axhv, but taking a dkz expression, which is likewise ignored.
	/// </summary>
	internal unsafe static boost.phoenix.gcy* axiz(boost.phoenix._context.gex* a, boost.phoenix.gcy* b, boost.phoenix.dkz* expr, boost.phoenix.gcz* s, boost.phoenix.default_actions* d)
	{
		Unsafe.AsRef<int>((void*)b) = (int)s;
		Unsafe.AsRef<int>((void*)((nint)checked((long)b + 4L))) = (int)d;
		return b;
	}

	internal unsafe static boost.spirit.fle* axja(boost.proto._value.gfi* a, boost.phoenix.dkz* e, boost.phoenix.gcz* state, boost.phoenix.default_actions* actions)
	{
		return (boost.spirit.fle*)e;
	}

	internal unsafe static boost.phoenix.gcw* axjc(boost.phoenix._context.ges* a, boost.phoenix.gcw* b, boost.phoenix.dkz* expr, boost.phoenix.gcx* s, boost.phoenix.default_actions* d)
	{
		Unsafe.AsRef<int>((void*)b) = (int)s;
		Unsafe.AsRef<int>((void*)((nint)checked((long)b + 4L))) = (int)d;
		return b;
	}

	internal unsafe static boost.spirit.fle* axjd(boost.proto._value.gfc* a, boost.phoenix.dkz* e, boost.phoenix.gcx* state, boost.phoenix.default_actions* actions)
	{
		return (boost.spirit.fle*)e;
	}

	internal unsafe static boost.phoenix.gcz* axje(boost.proto.fio.ggf* a, boost.spirit.fle* e, boost.phoenix.gcy* s, boost.phoenix.default_actions* d)
	{
		return (boost.phoenix.gcz*)Unsafe.AsRef<int>((void*)s);
	}

	internal unsafe static boost.spirit.fle* axjf(boost.proto.flj.gik* a, boost.spirit.fle* value, boost.spirit.fle* e, boost.phoenix.gcy* s, boost.phoenix.default_actions* d)
	{
		return value;
	}

	internal unsafe static boost.phoenix.gcx* axjg(boost.proto.fio.gfx* a, boost.spirit.fle* e, boost.phoenix.gcw* s, boost.phoenix.default_actions* d)
	{
		return (boost.phoenix.gcx*)Unsafe.AsRef<int>((void*)s);
	}

	internal unsafe static boost.spirit.fle* axjh(boost.proto.flj.gii* a, boost.spirit.fle* value, boost.spirit.fle* e, boost.phoenix.gcw* s, boost.phoenix.default_actions* d)
	{
		return value;
	}

	internal unsafe static boost.phoenix.gcy* axji(boost.proto._state.fxz* a, boost.spirit.fle* expr, boost.phoenix.gcy* s, boost.phoenix.default_actions* actions)
	{
		return s;
	}

	internal unsafe static boost.phoenix.gcw* axjj(boost.proto._state.fxv* a, boost.spirit.fle* expr, boost.phoenix.gcw* s, boost.phoenix.default_actions* actions)
	{
		return s;
	}

	/// <summary>
	/// The pair reached through first keeps its first element at the stored address and the second
	/// 4 bytes further on. The first element is tried through axlr with the attribute pointer at
	/// f+16. Since axlr returns true on no match, a true return ends the check immediately with
	/// true. Otherwise the second element goes to axkt, and false is returned only when axkt also
	/// returns false. For example, axlr false then axkt false gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool axjk(boost.fusion.flo* first, boost.fusion.ceq* last, boost.spirit.qi.detail.fws* f, boost.mpl.gy tag)
	{
		boost.spirit.qi.ere* value = (boost.spirit.qi.ere*)Unsafe.AsRef<int>((void*)first);
		if (!axlr((boost.spirit.qi.detail.fwo*)f, value, (std.th*)Unsafe.AsRef<int>((void*)((nint)checked((long)f + 16L)))))
		{
			boost.spirit.qi.eoh* first2 = (boost.spirit.qi.eoh*)(Unsafe.AsRef<int>((void*)first) + 4);
			if (!axkt(f, first2))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Reads the env pointer from slot 0 of ctx.
	/// </summary>
	internal unsafe static boost.phoenix.gcz* axjl(boost.phoenix.gcy* ctx)
	{
		return (boost.phoenix.gcz*)Unsafe.AsRef<int>((void*)ctx);
	}

	/// <summary>
	/// Reads the actions pointer from slot 4 of ctx, the slot axhg and axiz write.
	/// </summary>
	internal unsafe static boost.phoenix.default_actions* axjm(boost.phoenix.gcy* ctx)
	{
		return (boost.phoenix.default_actions*)Unsafe.AsRef<int>((void*)((nint)checked((long)ctx + 4L)));
	}

	internal unsafe static boost.phoenix.gcx* axjn(boost.phoenix.gcw* ctx)
	{
		return (boost.phoenix.gcx*)Unsafe.AsRef<int>((void*)ctx);
	}

	internal unsafe static boost.phoenix.default_actions* axjo(boost.phoenix.gcw* ctx)
	{
		return (boost.phoenix.default_actions*)Unsafe.AsRef<int>((void*)((nint)checked((long)ctx + 4L)));
	}

	/// <summary>
	/// Returns t unchanged.
	/// </summary>
	internal unsafe static Mivetix.AST.DoWhileStatement* axjp(Mivetix.AST.DoWhileStatement* t)
	{
		return t;
	}

	/// <summary>
	/// Ignores a and the tag and returns the record's +16 member, the same address as axkk.
	/// </summary>
	internal unsafe static Mivetix.AST.ExpressionNode* axjq(boost.proto.functional.at* a, Mivetix.AST.DoWhileStatement* seq, boost.mpl.edm* tag)
	{
		return (Mivetix.AST.ExpressionNode*)((nint)seq + 16);
	}

	internal unsafe static std.th* axjr(boost.proto.functional.at* a, Mivetix.AST.DoWhileStatement* seq, boost.mpl.ceg* tag)
	{
		return (std.th*)((nint)seq + 4);
	}

	internal unsafe static boost.phoenix.gcz* axjs(boost.phoenix.gcz* t)
	{
		return t;
	}

	internal unsafe static boost.phoenix.gcx* axju(boost.phoenix.gcx* t)
	{
		return t;
	}

	internal unsafe static boost.phoenix.gcy* axjw(boost.phoenix.gcy* t)
	{
		return t;
	}

	/// <summary>
	/// Reads env from slot 0 of ctx; a is not used.
	/// </summary>
	internal unsafe static boost.phoenix.gcz* axjx(boost.phoenix.functional.env* a, boost.phoenix.gcy* ctx)
	{
		return (boost.phoenix.gcz*)Unsafe.AsRef<int>((void*)ctx);
	}

	/// <summary>
	/// Does nothing; ctx is neither read nor released.
	/// </summary>
	internal unsafe static void axjy(boost.phoenix.gcy* ctx)
	{
	}

	internal unsafe static boost.phoenix.gcw* axjz(boost.phoenix.gcw* t)
	{
		return t;
	}

	internal unsafe static boost.phoenix.gcx* axka(boost.phoenix.functional.env* a, boost.phoenix.gcw* ctx)
	{
		return (boost.phoenix.gcx*)Unsafe.AsRef<int>((void*)ctx);
	}

	internal unsafe static void axkb(boost.phoenix.gcw* ctx)
	{
	}

	/// <summary>
	/// Casts the fws binder to fwo, because its first four slots share that layout. It then passes
	/// the attribute pointer kept at +16 to axlr.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool axke(boost.spirit.qi.detail.fws* a, boost.spirit.qi.ere* component)
	{
		return axlr((boost.spirit.qi.detail.fwo*)a, component, (std.th*)Unsafe.AsRef<int>((void*)((nint)checked((long)a + 16L))));
	}

	/// <summary>
	/// Reads the element pointer held by first and returns axkt's answer unchanged; last and the
	/// tag are not read.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool axkf(boost.fusion.fmy* first, boost.fusion.ceq* last, boost.spirit.qi.detail.fws* f, boost.mpl.gy tag)
	{
		boost.spirit.qi.eoh* first2 = (boost.spirit.qi.eoh*)Unsafe.AsRef<int>((void*)first);
		if (axkt(f, first2))
		{
			return true;
		}
		return false;
	}

	internal unsafe static boost.phoenix.gcz* axkg(boost.phoenix.gcy* seq)
	{
		return (boost.phoenix.gcz*)Unsafe.AsRef<int>((void*)seq);
	}

	internal unsafe static boost.phoenix.default_actions* axkh(boost.phoenix.gcy* seq)
	{
		return (boost.phoenix.default_actions*)Unsafe.AsRef<int>((void*)((nint)checked((long)seq + 4L)));
	}

	internal unsafe static boost.phoenix.gcx* axki(boost.phoenix.gcw* seq)
	{
		return (boost.phoenix.gcx*)Unsafe.AsRef<int>((void*)seq);
	}

	internal unsafe static boost.phoenix.default_actions* axkj(boost.phoenix.gcw* seq)
	{
		return (boost.phoenix.default_actions*)Unsafe.AsRef<int>((void*)((nint)checked((long)seq + 4L)));
	}

	internal unsafe static Mivetix.AST.ExpressionNode* axkk(Mivetix.AST.DoWhileStatement* seq)
	{
		return (Mivetix.AST.ExpressionNode*)((nint)seq + 16);
	}

	internal unsafe static std.th* axkl(Mivetix.AST.DoWhileStatement* seq)
	{
		return (std.th*)((nint)seq + 4);
	}

	/// <summary>
	/// Copies slots 4, 8 and 12 of a into slots 0, 4 and 8 of b; slot 0 of a is skipped. If a holds
	/// {p0, p1, p2, p3}, b becomes {p1, p2, p3}, which axkz and axlb then read at 0 and 4.
	/// </summary>
	internal unsafe static boost.phoenix.gji* axkq(boost.phoenix.gcz* a, boost.phoenix.gji* b)
	{
		Unsafe.AsRef<int>((void*)b) = Unsafe.AsRef<int>((void*)((nint)checked((long)a + 4L)));
		Unsafe.AsRef<int>((void*)((nint)checked((long)b + 4L))) = Unsafe.AsRef<int>((void*)((nint)checked((long)a + 8L)));
		Unsafe.AsRef<int>((void*)((nint)checked((long)b + 8L))) = Unsafe.AsRef<int>((void*)((nint)checked((long)a + 12L)));
		return b;
	}

	/// <summary>
	/// Same three-slot shift as axkq, for the gcx/gjj types.
	/// </summary>
	internal unsafe static boost.phoenix.gjj* axkr(boost.phoenix.gcx* a, boost.phoenix.gjj* b)
	{
		Unsafe.AsRef<int>((void*)b) = Unsafe.AsRef<int>((void*)((nint)checked((long)a + 4L)));
		Unsafe.AsRef<int>((void*)((nint)checked((long)b + 4L))) = Unsafe.AsRef<int>((void*)((nint)checked((long)a + 8L)));
		Unsafe.AsRef<int>((void*)((nint)checked((long)b + 8L))) = Unsafe.AsRef<int>((void*)((nint)checked((long)a + 12L)));
		return b;
	}

	/// <summary>
	/// Same call as axke; the tag only selects this overload.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool axks(boost.spirit.qi.detail.fws* a, boost.spirit.qi.ere* component, boost.mpl.hb tag)
	{
		return axlr((boost.spirit.qi.detail.fwo*)a, component, (std.th*)Unsafe.AsRef<int>((void*)((nint)checked((long)a + 16L))));
	}

	/// <summary>
	/// Returns false without reading any argument; both ends share one type.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool axku(boost.fusion.ceq* first, boost.fusion.ceq* last, boost.spirit.qi.detail.fws* f, boost.mpl.hb tag)
	{
		return false;
	}

	internal unsafe static boost.phoenix.gcz* axkv(boost.phoenix.gcy* seq)
	{
		return (boost.phoenix.gcz*)Unsafe.AsRef<int>((void*)seq);
	}

	internal unsafe static boost.phoenix.default_actions* axkw(boost.phoenix.gcy* seq)
	{
		return (boost.phoenix.default_actions*)Unsafe.AsRef<int>((void*)((nint)checked((long)seq + 4L)));
	}

	internal unsafe static boost.phoenix.gcx* axkx(boost.phoenix.gcw* seq)
	{
		return (boost.phoenix.gcx*)Unsafe.AsRef<int>((void*)seq);
	}

	internal unsafe static boost.phoenix.default_actions* axky(boost.phoenix.gcw* seq)
	{
		return (boost.phoenix.default_actions*)Unsafe.AsRef<int>((void*)((nint)checked((long)seq + 4L)));
	}

	/// <summary>
	/// Returns slot 0 of seq, which axkq filled from slot 4 of the env.
	/// </summary>
	internal unsafe static boost.fusion.eya* axkz(boost.phoenix.gji* seq)
	{
		return (boost.fusion.eya*)Unsafe.AsRef<int>((void*)seq);
	}

	internal unsafe static boost.fusion.eyc* axla(boost.phoenix.gjj* seq)
	{
		return (boost.fusion.eyc*)Unsafe.AsRef<int>((void*)seq);
	}

	/// <summary>
	/// Returns slot 4 of seq as a context pointer, the value axkq copied from slot 8 of the env.
	/// </summary>
	internal unsafe static boost.spirit.fyh* axlb(boost.phoenix.gji* seq)
	{
		return (boost.spirit.fyh*)Unsafe.AsRef<int>((void*)((nint)checked((long)seq + 4L)));
	}

	internal unsafe static boost.spirit.fyh* axlc(boost.phoenix.gjj* seq)
	{
		return (boost.spirit.fyh*)Unsafe.AsRef<int>((void*)((nint)checked((long)seq + 4L)));
	}

	internal unsafe static boost.phoenix.default_actions* axld(boost.phoenix.gcy* seq)
	{
		return (boost.phoenix.default_actions*)Unsafe.AsRef<int>((void*)((nint)checked((long)seq + 4L)));
	}

	internal unsafe static boost.phoenix.default_actions* axle(boost.phoenix.gcw* seq)
	{
		return (boost.phoenix.default_actions*)Unsafe.AsRef<int>((void*)((nint)checked((long)seq + 4L)));
	}

	internal unsafe static boost.phoenix.gcz* axlf(boost.phoenix.gcy* seq)
	{
		return (boost.phoenix.gcz*)Unsafe.AsRef<int>((void*)seq);
	}

	internal unsafe static boost.phoenix.gcx* axlg(boost.phoenix.gcw* seq)
	{
		return (boost.phoenix.gcx*)Unsafe.AsRef<int>((void*)seq);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool axlh(boost.spirit.qi.detail.fws* a, boost.spirit.qi.ere* component, boost.mpl.hb tag)
	{
		return axlr((boost.spirit.qi.detail.fwo*)a, component, (std.th*)Unsafe.AsRef<int>((void*)((nint)checked((long)a + 16L))));
	}

	internal unsafe static boost.fusion.eya* axlj(boost.phoenix.gji* seq)
	{
		return (boost.fusion.eya*)Unsafe.AsRef<int>((void*)seq);
	}

	internal unsafe static boost.fusion.eyc* axlk(boost.phoenix.gjj* seq)
	{
		return (boost.fusion.eyc*)Unsafe.AsRef<int>((void*)seq);
	}

	internal unsafe static boost.spirit.fyh* axll(boost.phoenix.gji* seq)
	{
		return (boost.spirit.fyh*)Unsafe.AsRef<int>((void*)((nint)checked((long)seq + 4L)));
	}

	internal unsafe static boost.spirit.fyh* axlm(boost.phoenix.gjj* seq)
	{
		return (boost.spirit.fyh*)Unsafe.AsRef<int>((void*)((nint)checked((long)seq + 4L)));
	}

	internal unsafe static boost.spirit.fyh* axln(boost.phoenix.gjj* seq)
	{
		return (boost.spirit.fyh*)Unsafe.AsRef<int>((void*)((nint)checked((long)seq + 4L)));
	}

	internal unsafe static boost.spirit.fyh* axlo(boost.phoenix.gji* seq)
	{
		return (boost.spirit.fyh*)Unsafe.AsRef<int>((void*)((nint)checked((long)seq + 4L)));
	}

	internal unsafe static boost.fusion.eyc* axlp(boost.phoenix.gjj* seq)
	{
		return (boost.fusion.eyc*)Unsafe.AsRef<int>((void*)seq);
	}

	internal unsafe static boost.fusion.eya* axlq(boost.phoenix.gji* seq)
	{
		return (boost.fusion.eya*)Unsafe.AsRef<int>((void*)seq);
	}

	/// <summary>
	/// This is the shared check behind axjk, axke, axks and axlh. It reads the binder's four slots,
	/// passes them to axlt with component's stored pointer and attr, and inverts the result. A
	/// match in axlt therefore comes back as false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool axlr(boost.spirit.qi.detail.fwo* a, boost.spirit.qi.ere* component, std.th* attr)
	{
		return ((byte)((!axlt(Unsafe.AsRef<int>((void*)component), (boost.spirit.classic.cvk*)Unsafe.AsRef<int>((void*)a), (boost.spirit.classic.cvk*)Unsafe.AsRef<int>((void*)((nint)checked((long)a + 4L))), (boost.spirit.fyh*)Unsafe.AsRef<int>((void*)((nint)checked((long)a + 8L))), (boost.spirit.qi.cvm*)Unsafe.AsRef<int>((void*)((nint)checked((long)a + 12L))), attr)) ? 1u : 0u)) != 0;
	}

	/// <summary>
	/// Calls axlt directly on the stored pointer in a and returns its result without inversion,
	/// unlike axlr.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool axls(boost.spirit.qi.ere* a, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.fyh* context, boost.spirit.qi.cvm* skipper, std.th* attr_)
	{
		return axlt(Unsafe.AsRef<int>((void*)a), first, last, context, skipper, attr_);
	}

	/// <summary>
	/// Allocates nothing and returns _Where, so the caller owns storage at least size bytes long;
	/// size itself is never checked.
	/// </summary>
	internal unsafe static void* @new(uint size, void* _Where, ct.__clr_placement_new_t tag)
	{
		return _Where;
	}

	/// <summary>
	/// Does nothing, because storage passed to the placement form stays owned by the caller.
	/// </summary>
	internal unsafe static void delete(void* ptr, void* where, ct.__clr_placement_new_t tag)
	{
	}

	/// <summary>
	/// Turns isxdigit's nonzero/zero result into a bool. As with the C runtime functions, ch should
	/// be an unsigned char value or EOF.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool axnb(int ch)
	{
		return (byte)((isxdigit(ch) != 0) ? 1u : 0u) != 0;
	}

	/// <summary>
	/// Same bool conversion around isprint, with the same range expected for ch.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool axnc(int ch)
	{
		return (byte)((isprint(ch) != 0) ? 1u : 0u) != 0;
	}

	/// <summary>
	/// Passes ch to the C runtime tolower and returns its result; axne does the same with toupper.
	/// </summary>
	internal static int axnd(int ch)
	{
		return tolower(ch);
	}

	internal static int axne(int ch)
	{
		return toupper(ch);
	}

	/// <summary>
	/// Adds 1 to the stored address, advancing the char iterator by one byte in place.
	/// </summary>
	internal unsafe static std.abg* axng(std.abg* a)
	{
		Unsafe.AsRef<int>((void*)a) = Unsafe.AsRef<int>((void*)a) + 1;
		return a;
	}

	/// <summary>
	/// Returns the raw character address the iterator holds.
	/// </summary>
	internal unsafe static sbyte* axnh(std.abg* a)
	{
		return (sbyte*)Unsafe.AsRef<int>((void*)a);
	}

	/// <summary>
	/// Finds the string's end address. If the word at +20 is 16 or more, the characters live at the
	/// pointer in slot 0; otherwise they start at a itself. The word at +16 is then added to that
	/// base. For example, +20 = 15 and +16 = 5 gives a+5, while +20 = 31, +16 = 20 and slot 0 = p
	/// gives p+20.
	/// </summary>
	internal unsafe static std.abg* akav(std.hv* a, std.abg* b)
	{
		sbyte* value = (sbyte*)a;
		if (16u <= (uint)Unsafe.AsRef<int>((void*)((nint)checked((long)a + 20L))))
		{
			value = (sbyte*)Unsafe.AsRef<int>((void*)a);
		}
		Unsafe.AsRef<int>((void*)b) = (int)(Unsafe.AsRef<int>((void*)((nint)checked((long)a + 16L))) + (nint)value);
		return b;
	}

	/// <summary>
	/// Uses the same base choice as akav but stores the base itself, giving the begin address that
	/// pairs with akav's end.
	/// </summary>
	internal unsafe static std.abg* akaw(std.hv* a, std.abg* b)
	{
		sbyte* value = (sbyte*)a;
		if (16u <= (uint)Unsafe.AsRef<int>((void*)((nint)checked((long)a + 20L))))
		{
			value = (sbyte*)Unsafe.AsRef<int>((void*)a);
		}
		Unsafe.AsRef<int>((void*)b) = (int)value;
		return b;
	}

	/// <summary>
	/// Stores ptr as the iterator position; container is not read.
	/// </summary>
	internal unsafe static std.abg* axnj(std.abg* a, sbyte* ptr, std._Container_base0* container)
	{
		Unsafe.AsRef<int>((void*)a) = (int)ptr;
		return a;
	}

	/// <summary>
	/// Adds _Off to the stored address; a negative _Off moves backward.
	/// </summary>
	internal unsafe static std.abg* axnk(std.abg* a, int _Off)
	{
		Unsafe.AsRef<int>((void*)a) = Unsafe.AsRef<int>((void*)a) + _Off;
		return a;
	}

	/// <summary>
	/// Adds _Off straight to the stored address value, so _Off counts bytes whatever the element
	/// type of gc.
	/// </summary>
	internal unsafe static std.gc* axnl(std.gc* a, int _Off)
	{
		Unsafe.AsRef<int>((void*)a) = Unsafe.AsRef<int>((void*)a) + _Off;
		return a;
	}

	internal unsafe static void axnp(Mivetix.clb* a)
	{
	}

	internal unsafe static sbyte* axnq(sbyte* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Hands the std.hv member at offset 4 of a, together with str, to alcx.
	/// </summary>
	internal unsafe static void axnu(boost.spirit.qi.cks* a, std.hv* str)
	{
		alcx((std.hv*)((nint)checked((long)a + 4L)), str);
	}

	/// <summary>
	/// Clears slot 0 to zero and returns a; axny, axob, axoj and axol do the same for their types.
	/// </summary>
	internal unsafe static boost.spirit.qi.gma* axnx(boost.spirit.qi.gma* a)
	{
		Unsafe.AsRef<int>((void*)a) = 0;
		return a;
	}

	internal unsafe static boost.cls* axny(boost.cls* a)
	{
		Unsafe.AsRef<int>((void*)a) = 0;
		return a;
	}

	/// <summary>
	/// Stores subject's address in the single slot of a.
	/// </summary>
	internal unsafe static boost.spirit.qi.gmd* axoa(boost.spirit.qi.gmd* a, boost.spirit.qi.clo* subject)
	{
		Unsafe.AsRef<int>((void*)a) = (int)subject;
		return a;
	}

	internal unsafe static boost.clg* axob(boost.clg* a)
	{
		Unsafe.AsRef<int>((void*)a) = 0;
		return a;
	}

	internal unsafe static boost.spirit.qi.cvf* axoe(boost.spirit.qi.cvf* a, boost.spirit.qi.cks* subject)
	{
		Unsafe.AsRef<int>((void*)a) = (int)subject;
		return a;
	}

	/// <summary>
	/// Stores the sym_ pointer in slot 0; axog fills its own record the same way.
	/// </summary>
	internal unsafe static boost.spirit.qi.cld.remover* axof(boost.spirit.qi.cld.remover* a, boost.spirit.qi.cld* sym_)
	{
		Unsafe.AsRef<int>((void*)a) = (int)sym_;
		return a;
	}

	internal unsafe static boost.spirit.qi.cld.adder* axog(boost.spirit.qi.cld.adder* a, boost.spirit.qi.cld* sym_)
	{
		Unsafe.AsRef<int>((void*)a) = (int)sym_;
		return a;
	}

	internal unsafe static boost.spirit.qi.gli* axoi(boost.spirit.qi.gli* a, boost.spirit.qi.cld* subject)
	{
		Unsafe.AsRef<int>((void*)a) = (int)subject;
		return a;
	}

	internal unsafe static boost.cmc* axoj(boost.cmc* a)
	{
		Unsafe.AsRef<int>((void*)a) = 0;
		return a;
	}

	internal unsafe static boost.gmi* axok(boost.gmi* a, boost.spirit.qi.clo* t)
	{
		Unsafe.AsRef<int>((void*)a) = (int)t;
		return a;
	}

	internal unsafe static boost.cmi* axol(boost.cmi* a)
	{
		Unsafe.AsRef<int>((void*)a) = 0;
		return a;
	}

	internal unsafe static boost.dcu* axom(boost.dcu* a, boost.spirit.qi.cks* t)
	{
		Unsafe.AsRef<int>((void*)a) = (int)t;
		return a;
	}

	internal unsafe static boost.gmj* axon(boost.gmj* a, boost.spirit.qi.cld* t)
	{
		Unsafe.AsRef<int>((void*)a) = (int)t;
		return a;
	}

	/// <summary>
	/// Keeps only the value pointer in b; a and domain are ignored.
	/// </summary>
	internal unsafe static boost.proto.exprns_.gmk* axoo(boost.spirit.chp* a, boost.proto.exprns_.gmk* b, h.fb* value, boost.spirit.detail.gml* domain)
	{
		Unsafe.AsRef<int>((void*)b) = (int)value;
		return b;
	}

	/// <summary>
	/// Builds a two-slot node with b at 0 and a at 4; axox, axpc and axpf use the same order.
	/// </summary>
	internal unsafe static boost.proto.exprns_.gmm* axop(boost.proto.exprns_.dpk* b, boost.proto.exprns_.gmm* c, boost.proto.exprns_.gmk* a)
	{
		Unsafe.AsRef<int>((void*)c) = (int)b;
		Unsafe.AsRef<int>((void*)((nint)checked((long)c + 4L))) = (int)a;
		return c;
	}

	/// <summary>
	/// Copies the byte that value points to into b, unlike axoo, which stores the pointer itself.
	/// </summary>
	internal unsafe static boost.proto.exprns_.gmp* axos(boost.spirit.chp* a, boost.proto.exprns_.gmp* b, sbyte* value, boost.spirit.detail.gml* domain)
	{
		Unsafe.AsRef<sbyte>((void*)b) = *value;
		return b;
	}

	internal unsafe static boost.proto.exprns_.gmu* axox(boost.proto.exprns_.dou* b, boost.proto.exprns_.gmu* c, boost.proto.exprns_.gmt* a)
	{
		Unsafe.AsRef<int>((void*)c) = (int)b;
		Unsafe.AsRef<int>((void*)((nint)checked((long)c + 4L))) = (int)a;
		return c;
	}

	/// <summary>
	/// Forwards to axrp with a default tag and returns r so the caller can keep using it.
	/// </summary>
	internal unsafe static boost.spirit.qi.cks* axoy(boost.spirit.qi.cks* r, boost.proto.exprns_.gmu* expr)
	{
		boost.mpl.hb tag = default(boost.mpl.hb);
		axrp(r, expr, tag);
		return r;
	}

	internal unsafe static boost.proto.exprns_.gmx* axpc(boost.proto.exprns_.gmv* b, boost.proto.exprns_.gmx* c, boost.phoenix.glf* a)
	{
		Unsafe.AsRef<int>((void*)c) = (int)b;
		Unsafe.AsRef<int>((void*)((nint)checked((long)c + 4L))) = (int)a;
		return c;
	}

	internal unsafe static boost.proto.exprns_.gmz* axpf(boost.proto.exprns_.dpm* b, boost.proto.exprns_.gmz* c, boost.phoenix.gle* a)
	{
		Unsafe.AsRef<int>((void*)c) = (int)b;
		Unsafe.AsRef<int>((void*)((nint)checked((long)c + 4L))) = (int)a;
		return c;
	}

	/// <summary>
	/// Forwards to axru with a default tag and returns a.
	/// </summary>
	internal unsafe static boost.spirit.qi.clo* axph(boost.spirit.qi.clo* a, boost.proto.exprns_.gna* expr)
	{
		boost.mpl.hb tag = default(boost.mpl.hb);
		axru(a, expr, tag);
		return a;
	}

	internal unsafe static boost.spirit.qi.clo* axpn(boost.spirit.qi.clo* v)
	{
		return v;
	}

	internal unsafe static boost.spirit.qi.cks* axpo(boost.spirit.qi.cks* v)
	{
		return v;
	}

	internal unsafe static boost.spirit.qi.cld* axpp(boost.spirit.qi.cld* v)
	{
		return v;
	}

	/// <summary>
	/// Reads the pointer held in the one-slot record a; axpr writes that slot, and axpt/axpu and
	/// axpw follow the same pattern.
	/// </summary>
	internal unsafe static boost.spirit.qi.cld* axpq(boost.detail.gnb* a)
	{
		return (boost.spirit.qi.cld*)Unsafe.AsRef<int>((void*)a);
	}

	internal unsafe static boost.detail.gnb* axpr(boost.detail.gnb* a, boost.spirit.qi.cld* v)
	{
		Unsafe.AsRef<int>((void*)a) = (int)v;
		return a;
	}

	/// <summary>
	/// Returns v; the int argument is unused.
	/// </summary>
	internal unsafe static boost.spirit.qi.cld* axps(boost.spirit.qi.cld* v, int unused)
	{
		return v;
	}

	internal unsafe static boost.spirit.qi.cks* axpt(boost.detail.gnd* a)
	{
		return (boost.spirit.qi.cks*)Unsafe.AsRef<int>((void*)a);
	}

	internal unsafe static boost.detail.gnd* axpu(boost.detail.gnd* a, boost.spirit.qi.cks* v)
	{
		Unsafe.AsRef<int>((void*)a) = (int)v;
		return a;
	}

	internal unsafe static boost.spirit.qi.cks* axpv(boost.spirit.qi.cks* v, int unused)
	{
		return v;
	}

	internal unsafe static boost.spirit.qi.clo* axpw(boost.detail.gnf* a)
	{
		return (boost.spirit.qi.clo*)Unsafe.AsRef<int>((void*)a);
	}
}
