/*
 * Supplies the glue for a parser built on boost.spirit and boost.phoenix types over AST nodes. It
 * has accessors that return either a stored value or an address at a fixed byte offset, small
 * builders that write pointers into blocks the caller provides, and forwarders that unpack a parse
 * state and call the real parser routine. A parse state block holds first, last, context and
 * skipper pointers in 4-byte slots at offsets 0, 4, 8 and 12, with an attribute at 16. bdll writes
 * that layout, and bdkf, bdla, bdlb, bdnj and bdpl read it back, negating the parser's result so
 * that true means no match. The digit routines bdkg, bdki and bdkj fold one decimal character into
 * an accumulator: the boost.mpl.gy overloads have no range check, while the boost.mpl.hb overloads
 * reject values that would leave the target range.
 */
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{

/// <summary>
/// Returns the value i points to, typed as the result pointer.
/// </summary>
internal static boost.spirit.qi.kfn* bdit(
    boost.fusion.lmu* i)
{
    return *i;
}

/// <summary>
/// Copies the value at it into the caller's slot a and returns a so the call can be chained; bdiw,
/// bdiy, bdja, bdkd and the other two-pointer copiers follow the same pattern.
/// </summary>
internal static boost.fusion.kmr* bdiu(
    boost.fusion.kmr* a,
    boost.fusion.ksc* it)
{
    *a = *it;
    return a;
}

/// <summary>
/// Adds 8 to the value stored at it rather than to the pointer it, unlike bdjn, which offsets an
/// ExpressionNode address by 8 bytes.
/// </summary>
internal static boost.gz* bdiv(
    boost.fusion.ksc* it)
{
    return *it + 8;
}

internal static boost.fusion.kxa* bdiw(
    boost.fusion.kxa* a,
    boost.fusion.krv* it)
{
    *a = *it;
    return a;
}

internal static std.hv* bdix(
    boost.fusion.krv* it)
{
    return *it;
}

internal static boost.fusion.kwt* bdiy(
    boost.fusion.kwt* a,
    boost.fusion.krq* it)
{
    *a = *it;
    return a;
}

internal static Mivetix.AST.ToolMethodIdentifier* bdiz(
    boost.fusion.krq* it)
{
    return *it;
}

internal static boost.fusion.klw* bdja(
    boost.fusion.klw* a,
    boost.fusion.kra* it)
{
    *a = *it;
    return a;
}

/// <summary>
/// Uses the same offset, 48, and result type as bdjs, but applies it to the stored value instead of
/// to an address.
/// </summary>
internal static std.no* bdjb(
    boost.fusion.kra* it)
{
    return *it + 48;
}

/// <summary>
/// Reads the value at byte offset 4 of seq, the second slot, whereas bdjf returns the first slot.
/// </summary>
internal static boost.phoenix.default_actions* bdjc(
    boost.phoenix.ksx* seq)
{
    return *((boost.phoenix.ksx*)((byte*)(seq) + 4));
}

/// <summary>
/// Reads the value 12 bytes into seq and returns it as a bool pointer.
/// </summary>
internal static bool* bdjd(
    boost.phoenix.kxz* seq)
{
    return *((boost.phoenix.kxz*)((byte*)(seq) + 12));
}

internal static std.hv* bdje(
    boost.fusion.kli* seq)
{
    return *seq;
}

internal static boost.phoenix.ksy* bdjf(
    boost.phoenix.ksx* seq)
{
    return *seq;
}

internal static boost.spirit.qi.clc* bdjg(
    boost.iim* a)
{
    return *a;
}

/// <summary>
/// Returns its argument unchanged, like bdji, bdks, bdlm, bdmq, bdnr and bdog.
/// </summary>
internal static std.nq* bdjh(
    std.nq* a)
{
    return a;
}

internal static std.nr* bdji(
    std.nr* a)
{
    return a;
}

/// <summary>
/// Stores the pointer arg0 itself, not the value it points to, into *a; bdjk does the same for a
/// BinaryOpExpression.
/// </summary>
internal static boost.fusion.lzq* bdjj(
    boost.fusion.lzq* a,
    boost.gx* arg0)
{
    *a = arg0;
    return a;
}

internal static boost.fusion.lzr* bdjk(
    boost.fusion.lzr* a,
    Mivetix.AST.BinaryOpExpression* arg0)
{
    *a = arg0;
    return a;
}

/// <summary>
/// Reinterprets a as a BinaryOpExpression with no check of any kind.
/// </summary>
internal static Mivetix.AST.BinaryOpExpression* bdjl(
    boost.lsa* a)
{
    return (Mivetix.AST.BinaryOpExpression*)a;
}

internal static boost.gx* bdjm(
    boost.lsb* a)
{
    return (boost.gx*)a;
}

/// <summary>
/// Returns an address 8 bytes into the ExpressionNode, so writes through the result land inside
/// seq.
/// </summary>
internal static boost.gz* bdjn(
    Mivetix.AST.ExpressionNode* seq)
{
    return (boost.gz*)((byte*)(seq) + 8);
}

/// <summary>
/// Stores in_seq into *a; the int argument only picks this overload and is never read.
/// </summary>
internal static boost.fusion.kxa* bdjo(
    boost.fusion.kxa* a,
    Mivetix.AST.CallExpressionContent* in_seq,
    int __unnamed001)
{
    *a = in_seq;
    return a;
}

/// <summary>
/// Treats the start of a CallExpressionContent as a std.hv, while bdoj gives the member at offset
/// 24 of the same struct.
/// </summary>
internal static std.hv* bdjp(
    Mivetix.AST.CallExpressionContent* seq)
{
    return (std.hv*)seq;
}

internal static boost.fusion.kwt* bdjq(
    boost.fusion.kwt* a,
    Mivetix.AST.ToolCallExpressionContent* in_seq,
    int __unnamed001)
{
    *a = in_seq;
    return a;
}

/// <summary>
/// Reads the first bytes of a ToolCallExpressionContent as its ToolMethodIdentifier; bdok returns
/// the member at offset 48.
/// </summary>
internal static Mivetix.AST.ToolMethodIdentifier* bdjr(
    Mivetix.AST.ToolCallExpressionContent* seq)
{
    return (Mivetix.AST.ToolMethodIdentifier*)seq;
}

/// <summary>
/// Returns the address 48 bytes into the BinaryOpExpression.
/// </summary>
internal static std.no* bdjs(
    Mivetix.AST.BinaryOpExpression* seq)
{
    return (std.no*)((byte*)(seq) + 48);
}

/// <summary>
/// Discards A_0 and returns a. This method, bdju, bdkn, bdkq, bdhj and bdpq all serve conversions
/// whose target is unused_type.
/// </summary>
internal static boost.spirit.unused_type* bdjt(
    boost.spirit.unused_type* a,
    boost.gx* A_0)
{
    return a;
}

internal static boost.spirit.unused_type* bdju(
    boost.spirit.unused_type* a,
    Mivetix.AST.BinaryOpExpression* A_0)
{
    return a;
}

/// <summary>
/// Returns e reinterpreted, with the evaluator and state arguments playing no part; bdlw, bdmf and
/// bdnp do the same.
/// </summary>
internal static boost.phoenix.detail.ims* bdjv(
    boost.phoenix.evaluator* a,
    boost.proto.exprns_.iwo* e,
    boost.phoenix.kxy* s)
{
    return (boost.phoenix.detail.ims*)e;
}

/// <summary>
/// Handles the boost.mpl.hb tag by calling bdmo with a default boost.mpl.gy value in its place.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static bool bdjx(
    boost.spirit.qi.detail.ifq* a,
    boost.spirit.qi.ixe* component,
    boost.mpl.hb __unnamed001)
{
    boost.mpl.gy b = default;
    return bdmo(a, component, b);
}

/// <summary>
/// Fills a two-slot context, with env at offset 0 and actions at offset 4. bdkv, bdmt, bdmy, bdor,
/// bdpg and bdmj use the same layout, which relies on 4-byte pointers. bdqd and bdqe read the slots
/// back from mab contexts, and bdqf and bdqg read them from lzs contexts.
/// </summary>
internal static boost.phoenix.lzs* bdjy(
    boost.phoenix.lzs* a,
    boost.phoenix.lzt* env,
    boost.phoenix.default_actions* actions)
{
    *((boost.phoenix.lzt**)(a)) = env;
    *((boost.phoenix.default_actions**)((byte*)(a) + 4)) = actions;
    return a;
}

internal static boost.fusion.krh* bdkd(
    boost.fusion.krh* a,
    boost.fusion.krg* i)
{
    *a = *i;
    return a;
}

/// <summary>
/// Returns true when the first byte stored at a equals ch_; the third argument is ignored.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static bool bdke(
    boost.spirit.qi.cux* a,
    sbyte ch_,
    boost.spirit.jyi* __unnamed001)
{
    return ((*(sbyte*)a) == (ch_));
}

/// <summary>
/// Unpacks the state block (first at 0, last at 4, context at 8, skipper at 12) and runs bdpo on
/// it. The result is negated, so true means bdpo returned false; bdmv is the plain, non-negated
/// call.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static bool bdkf(
    boost.spirit.qi.detail.klc* a,
    boost.spirit.qi.cvf* component,
    boost.gx* attr)
{
    boost.spirit.classic.cvk* b = default;
    boost.spirit.classic.cvk* c = default;
    boost.spirit.jyi* d = default;
    boost.spirit.qi.cvm* e = default;
    e = *((boost.spirit.qi.cvm**)((byte*)(a) + 12));
    d = *((boost.spirit.jyi**)((byte*)(a) + 8));
    c = *((boost.spirit.classic.cvk**)((byte*)(a) + 4));
    b = *((boost.spirit.classic.cvk**)(a));
    return !bdpo(*component, b, c, d, e, attr);
}

/// <summary>
/// Unchecked decimal step that sets n to n*10 plus the digit value, with no range test; for
/// example, n=12 with '7' gives 127.
/// </summary>
internal static void bdkg(
    ulong* n,
    sbyte ch,
    boost.mpl.gy __unnamed002)
{
    int a = (int)bdmw(ch);
    *n = (*n) * 10 + (ulong)a;
}

/// <summary>
/// Checked decimal step for ulong. 1844674407370955161 is ulong.MaxValue/10, so any larger n cannot
/// be multiplied by 10, and the second test keeps the sum at or below ulong.MaxValue. For example,
/// n=1844674407370955161 with '5' gives 18446744073709551610+5 = ulong.MaxValue, while '6' returns
/// false.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static bool bdkg(
    ulong* n,
    sbyte ch,
    boost.mpl.hb __unnamed002)
{
    ulong a = *n;
    if (a > 1844674407370955161)
    {
        return false;
    }

    *n = a * 10;
    ulong b = (ulong)(int)bdmw(ch);
    a = *n;
    // When this test rejects the digit, *n already holds a*10 rather than its value on entry.
    if (a > (18446744073709551615 - b))
    {
        return false;
    }

    *n = b + a;
    return true;
}

/// <summary>
/// Accepts everything: all four arguments are ignored and the result is always true.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static bool bdkh(
    sbyte A_0,
    uint A_1,
    boost.spirit.unused_type A_2,
    boost.mpl.gy A_3)
{
    return true;
}

/// <summary>
/// Unchecked negative accumulation, in which each digit is subtracted; starting from 0, the digits
/// '4' then '2' give -42.
/// </summary>
internal static void bdki(
    int* n,
    sbyte ch,
    boost.mpl.gy __unnamed002)
{
    int a = (int)bdmw(ch);
    *n = (*n) * 10 - a;
}

/// <summary>
/// Checked negative step. -214748364 is int.MinValue/10 truncated, the lowest value that can still
/// be multiplied by 10. For example, n=-214748364 with '8' reaches int.MinValue exactly, while '9'
/// returns false.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static bool bdki(
    int* n,
    sbyte ch,
    boost.mpl.hb __unnamed002)
{
    int a = *n;
    if (a < (-214748364))
    {
        return false;
    }

    *n = a * 10;
    int b = (int)bdmw(ch);
    a = *n;
    // b - 2147483648 mixes an int with a uint literal, so the comparison is done in long and
    // cannot overflow; it makes sure a - b stays at or above int.MinValue. As in the ulong
    // version, a rejection here leaves *n multiplied.
    if (a < (b - 2147483648))
    {
        return false;
    }

    *n = a - b;
    return true;
}

/// <summary>
/// Unchecked positive int step, n*10 plus the digit.
/// </summary>
internal static void bdkj(
    int* n,
    sbyte ch,
    boost.mpl.gy __unnamed002)
{
    int a = (int)bdmw(ch);
    *n = ((*n) * 10) + a;
}

/// <summary>
/// Checked positive int step, where 214748364 is int.MaxValue/10. For example, n=214748364 with '7'
/// gives int.MaxValue, and with '8' it returns false after *n has already been multiplied.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static bool bdkj(
    int* n,
    sbyte ch,
    boost.mpl.hb __unnamed002)
{
    int a = *n;
    if (a > 214748364)
    {
        return false;
    }

    *n = a * 10;
    int b = (int)bdmw(ch);
    a = *n;
    if (a > (2147483647 - b))
    {
        return false;
    }

    *n = a + b;
    return true;
}

/// <summary>
/// Computes the same as bdna and bdoe, the value at i plus 48; the hb tag is ignored.
/// </summary>
internal static std.np* bdgi(
    boost.fusion.kwt* i,
    boost.mpl.hb __unnamed001)
{
    return *i + 48;
}

/// <summary>
/// Calls bdpt, discards its result and always reports success, whereas bdnb returns bdpt's result.
/// bdkp does the same with bdpu.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static bool bdkm(
    boost.spirit.qi.cvd* a,
    boost.spirit.classic.cvk* first,
    boost.spirit.classic.cvk* last,
    boost.spirit.jyr* context,
    boost.spirit.qi.cvm* skipper,
    std.np* attr_,
    boost.mpl.hb __unnamed005)
{
    bdpt(*a, first, last, context, skipper, attr_);
    return true;
}

/// <summary>
/// Copies *i into *a, with the tag only selecting this overload, as in bdgt.
/// </summary>
internal static boost.fusion.kme* bdgk(
    boost.fusion.kme* a,
    boost.fusion.kwt* i,
    boost.mpl.hb __unnamed001)
{
    *a = *i;
    return a;
}

internal static boost.spirit.unused_type* bdkn(
    boost.spirit.unused_type* a,
    boost.fusion.kme* i)
{
    return a;
}

/// <summary>
/// Returns the value at i plus 24; bdnd and bdoc compute the same.
/// </summary>
internal static std.np* bdgr(
    boost.fusion.kxa* i,
    boost.mpl.hb __unnamed001)
{
    return *i + 24;
}

[return: MarshalAs(UnmanagedType.U1)]
internal static bool bdkp(
    boost.spirit.qi.cvd* a,
    boost.spirit.classic.cvk* first,
    boost.spirit.classic.cvk* last,
    boost.spirit.jyu* context,
    boost.spirit.qi.cvm* skipper,
    std.np* attr_,
    boost.mpl.hb __unnamed005)
{
    bdpu(*a, first, last, context, skipper, attr_);
    return true;
}

internal static boost.fusion.kmk* bdgt(
    boost.fusion.kmk* a,
    boost.fusion.kxa* i,
    boost.mpl.hb __unnamed001)
{
    *a = *i;
    return a;
}

internal static boost.spirit.unused_type* bdkq(
    boost.spirit.unused_type* a,
    boost.fusion.kmk* i)
{
    return a;
}

internal static boost.gz* bdks(
    boost.gz* value)
{
    return value;
}

/// <summary>
/// Forwards to bdrc with the arguments swapped so the source comes first, as bdlo also does; bdno
/// and bdpy already receive the source first.
/// </summary>
internal static void bdkt(
    boost.gz* dest,
    Mivetix.AST.ExpressionNode* attr)
{
    bdrc(attr, dest);
}

/// <summary>
/// Leaves dest untouched; the expression argument is ignored.
/// </summary>
internal static void bdku(
    boost.gz* dest,
    Mivetix.AST.ExpressionNode* __unnamed001)
{
}

internal static boost.spirit.unused_type* bdhj(
    boost.spirit.unused_type* a,
    boost.fusion.kmr* A_0,
    boost.mpl.gy A_1)
{
    return a;
}

internal static boost.phoenix.mab* bdkv(
    boost.phoenix.mab* a,
    boost.phoenix.mac* env,
    boost.phoenix.default_actions* actions)
{
    *((boost.phoenix.mac**)(a)) = env;
    *((boost.phoenix.default_actions**)((byte*)(a) + 4)) = actions;
    return a;
}

/// <summary>
/// Returns the value at i plus 24, the same as bdls.
/// </summary>
internal static std.hv* bdky(
    boost.fusion.kss* i)
{
    return *i + 24;
}

internal static boost.fusion.knc* bdkz(
    boost.fusion.knc* a,
    boost.fusion.kss* i)
{
    *a = *i;
    return a;
}

/// <summary>
/// Unpacks the state as bdkf does, but passes component by pointer to bdni along with attr; true
/// means bdni returned false.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static bool bdla(
    boost.spirit.qi.detail.gls* a,
    boost.spirit.qi.kfl* component,
    std.hv* attr)
{
    return !bdni(component, *((boost.spirit.classic.cvk**)(a)), *((boost.spirit.classic.cvk**)((byte*)(a) + 4)), *((boost.spirit.jyi**)((byte*)(a) + 8)), *((boost.spirit.qi.cvm**)((byte*)(a) + 12)), attr);
}

/// <summary>
/// Takes the attribute from the fifth slot of the block at offset 16 instead of from a parameter,
/// then calls bdpx and negates the result; bdnj is the variant with an explicit attr.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static bool bdlb(
    boost.spirit.qi.detail.ifp* a,
    boost.spirit.qi.kfn* component,
    boost.mpl.hb __unnamed001)
{
    std.hv* b = *((std.hv**)((byte*)(a) + 16));
    return !bdpx(component, *((boost.spirit.classic.cvk**)(a)), *((boost.spirit.classic.cvk**)((byte*)(a) + 4)), *((boost.spirit.jyi**)((byte*)(a) + 8)), *((boost.spirit.qi.cvm**)((byte*)(a) + 12)), b);
}

/// <summary>
/// bdlc and bdlq return the first slot of seq, while bdld and bdlp return the slot at offset 4.
/// </summary>
internal static boost.fusion.kli* bdlc(
    boost.phoenix.lrs* seq)
{
    return *seq;
}

internal static boost.spirit.ddj* bdld(
    boost.phoenix.lrs* seq)
{
    return *((boost.phoenix.lrs*)((byte*)(seq) + 4));
}

internal static boost.phoenix.kxz* bdle(
    boost.phoenix.kxy* seq)
{
    return *seq;
}

internal static boost.phoenix.default_actions* bdlf(
    boost.phoenix.kxy* seq)
{
    return *((boost.phoenix.kxy*)((byte*)(seq) + 4));
}

/// <summary>
/// Widens the int to ulong; in an unchecked context a negative value wraps, so -1 becomes
/// 18446744073709551615.
/// </summary>
internal static void bdlg(
    int* val,
    ulong* attr,
    boost.mpl.gy __unnamed002)
{
    *attr = (ulong)*val;
}

/// <summary>
/// Calls bdqc with a default boost.mpl.gy tag; bdnk and bdnw are equivalent, and bdnk simply
/// ignores its own tag argument.
/// </summary>
internal static void bdlh(
    std.hv* val,
    boost.gz* attr)
{
    boost.mpl.gy b = default;
    bdqc(val, attr, b);
}

/// <summary>
/// Hands a call expression to bdnv, as bdnl does apart from its ignored tag; bdlj and bdnm likewise
/// hand tool calls to bdnu.
/// </summary>
internal static void bdli(
    Mivetix.AST.CallExpressionContent* val,
    boost.gz* attr)
{
    bdnv(val, attr);
}

internal static void bdlj(
    Mivetix.AST.ToolCallExpressionContent* val,
    boost.gz* attr)
{
    bdnu(val, attr);
}

internal static std.hv* bdlk(
    boost.fusion.kli* seq)
{
    return *seq;
}

/// <summary>
/// Builds a state block in a with first at 0, last at 4, context at 8, skipper at 12 and attr at
/// 16, the layout the negating forwarders read.
/// </summary>
internal static boost.spirit.qi.detail.ifs* bdll(
    boost.spirit.qi.detail.ifs* a,
    boost.spirit.classic.cvk* first_,
    boost.spirit.classic.cvk* last_,
    boost.spirit.dcq* context_,
    boost.spirit.qi.cvm* skipper_,
    boost.spirit.unused_type* attr_)
{
    *((boost.spirit.classic.cvk**)(a)) = first_;
    *((boost.spirit.classic.cvk**)((byte*)(a) + 4)) = last_;
    *((boost.spirit.dcq**)((byte*)(a) + 8)) = context_;
    *((boost.spirit.qi.cvm**)((byte*)(a) + 12)) = skipper_;
    *((boost.spirit.unused_type**)((byte*)(a) + 16)) = attr_;
    return a;
}

internal static Mivetix.AST.BinaryOpExpression* bdlm(
    Mivetix.AST.BinaryOpExpression* val)
{
    return val;
}

/// <summary>
/// Has an empty body, so A_0 is not touched.
/// </summary>
internal static void bdln(
    boost.gz* A_0)
{
}

internal static void bdlo(
    boost.gz* val,
    Mivetix.AST.ExpressionNode* attr)
{
    bdrc(attr, val);
}

internal static boost.spirit.ddj* bdlp(
    boost.phoenix.lrs* seq)
{
    return *((boost.phoenix.lrs*)((byte*)(seq) + 4));
}

internal static boost.fusion.kli* bdlq(
    boost.phoenix.lrs* seq)
{
    return *seq;
}

/// <summary>
/// Copies *it into *a, the same as bdkz.
/// </summary>
internal static boost.fusion.knc* bdlr(
    boost.fusion.knc* a,
    boost.fusion.kss* it)
{
    *a = *it;
    return a;
}

internal static std.hv* bdls(
    boost.fusion.kss* it)
{
    return *it + 24;
}

internal static boost.fusion.krh* bdlt(
    boost.fusion.krh* a,
    boost.fusion.krg* i)
{
    *a = *i;
    return a;
}

internal static boost.phoenix.detail.ims* bdlw(
    boost.phoenix.evaluator.kyr* a,
    boost.proto.exprns_.iwo* e,
    boost.phoenix.kxy* s,
    boost.proto.envns_.empty_env* __unnamed002)
{
    return (boost.phoenix.detail.ims*)e;
}

internal static boost.phoenix.default_actions* bdlx(
    boost.phoenix.kxy* seq)
{
    return *((boost.phoenix.kxy*)((byte*)(seq) + 4));
}

internal static boost.phoenix.kxz* bdly(
    boost.phoenix.kxy* seq)
{
    return *seq;
}

/// <summary>
/// Stores the attribute pointer itself into *a.
/// </summary>
internal static boost.spirit.jyd* bdlz(
    boost.spirit.jyd* a,
    Mivetix.AST.BinaryOpExpression* attribute)
{
    *a = attribute;
    return a;
}

internal static void bdmc(
    boost.cmb.dummy* a)
{
}

/// <summary>
/// Returns the address 24 bytes into the ToolMethodIdentifier.
/// </summary>
internal static std.hv* bdmd(
    Mivetix.AST.ToolMethodIdentifier* seq)
{
    return (std.hv*)((byte*)(seq) + 24);
}

internal static boost.phoenix.detail.ims* bdmf(
    boost.proto._value.lgr* a,
    boost.proto.exprns_.iwo* e,
    boost.phoenix.kxz* __unnamed001,
    boost.phoenix.default_actions* __unnamed002)
{
    return (boost.phoenix.detail.ims*)e;
}

/// <summary>
/// Returns the value held at a; the boost.mpl.mr argument only selects this overload, as in bdol.
/// </summary>
internal static boost.spirit.unused_type* bdmg(
    boost.fusion.kll* a,
    boost.mpl.mr A_0)
{
    return *a;
}

/// <summary>
/// Stores only the head, in_car; the in_cdr tail is not read.
/// </summary>
internal static boost.fusion.kgq* bdmh(
    boost.fusion.kgq* a,
    Mivetix.AST.BinaryOpExpression* in_car,
    boost.fusion.nil_* in_cdr)
{
    *a = in_car;
    return a;
}

/// <summary>
/// Writes s and d into b at offsets 0 and 4 and returns b; a and the dms argument are not read.
/// </summary>
internal static boost.phoenix.kxy* bdmj(
    boost.phoenix._context.ley* a,
    boost.phoenix.kxy* b,
    boost.phoenix.dms* __unnamed000,
    boost.phoenix.kxz* s,
    boost.phoenix.default_actions* d)
{
    *((boost.phoenix.kxz**)(b)) = s;
    *((boost.phoenix.default_actions**)((byte*)(b) + 4)) = d;
    return b;
}

/// <summary>
/// Reinterprets e. In the steps that follow, bdml returns the first slot of the state, bdmm passes
/// b through and bdmn passes s through.
/// </summary>
internal static boost.spirit.fdj* bdmk(
    boost.proto._value.lgs* a,
    boost.phoenix.dms* e,
    boost.phoenix.kxz* __unnamed001,
    boost.phoenix.default_actions* __unnamed002)
{
    return (boost.spirit.fdj*)e;
}

internal static boost.phoenix.kxz* bdml(
    boost.proto.fio.ljr* a,
    boost.spirit.fdj* e,
    boost.phoenix.kxy* s,
    boost.phoenix.default_actions* d)
{
    return *s;
}

internal static boost.spirit.fdj* bdmm(
    boost.proto.fjf.lky* a,
    boost.spirit.fdj* b,
    boost.spirit.fdj* e,
    boost.phoenix.kxy* s,
    boost.phoenix.default_actions* d)
{
    return b;
}

internal static boost.phoenix.kxy* bdmn(
    boost.proto._state.jta* a,
    boost.spirit.fdj* __unnamed000,
    boost.phoenix.kxy* s,
    boost.phoenix.default_actions* __unnamed002)
{
    return s;
}

internal static Mivetix.AST.BinaryOpExpression* bdmq(
    Mivetix.AST.BinaryOpExpression* value)
{
    return value;
}

/// <summary>
/// Does nothing, so dest keeps its earlier contents; bdms, bdnz and bdoa are also empty.
/// </summary>
internal static void bdmr(
    Mivetix.AST.BinaryOpExpression* dest,
    Mivetix.AST.BinaryOpExpression* attr)
{
}

internal static void bdms(
    Mivetix.AST.BinaryOpExpression* dest,
    Mivetix.AST.BinaryOpExpression* __unnamed001)
{
}

internal static boost.phoenix.mai* bdmt(
    boost.phoenix.mai* a,
    boost.phoenix.maj* env,
    boost.phoenix.default_actions* actions)
{
    *((boost.phoenix.maj**)(a)) = env;
    *((boost.phoenix.default_actions**)((byte*)(a) + 4)) = actions;
    return a;
}

/// <summary>
/// Forwards to bdpo with the dereferenced component and does not negate the result.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static bool bdmv(
    boost.spirit.qi.cvf* a,
    boost.spirit.classic.cvk* first,
    boost.spirit.classic.cvk* last,
    boost.spirit.jyi* context,
    boost.spirit.qi.cvm* skipper,
    boost.gx* attr_)
{
    return bdpo(*a, first, last, context, skipper, attr_);
}

/// <summary>
/// Returns the digit value of an ASCII character, ch minus '0', so '7' (55) gives 7. It assumes ch
/// is '0' to '9': characters below '0' wrap to large uint values, which become negative when
/// callers cast them to int.
/// </summary>
internal static uint bdmw(
    sbyte ch)
{
    return (uint)(ch - 48);
}

internal static boost.phoenix.mak* bdmy(
    boost.phoenix.mak* a,
    boost.phoenix.mal* env,
    boost.phoenix.default_actions* actions)
{
    *((boost.phoenix.mal**)(a)) = env;
    *((boost.phoenix.default_actions**)((byte*)(a) + 4)) = actions;
    return a;
}

internal static std.np* bdna(
    boost.fusion.kwt* i)
{
    return *i + 48;
}

/// <summary>
/// Returns bdpt's result, unlike bdkm, which discards it; bdne pairs the same way with bdpu.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static bool bdnb(
    boost.spirit.qi.cmp* a,
    boost.spirit.classic.cvk* first,
    boost.spirit.classic.cvk* last,
    boost.spirit.jyr* context,
    boost.spirit.qi.cvm* skipper,
    std.np* attr_)
{
    return bdpt(*a, first, last, context, skipper, attr_);
}

internal static boost.fusion.kme* bdnc(
    boost.fusion.kme* a,
    boost.fusion.kwt* i)
{
    *a = *i;
    return a;
}

internal static boost.spirit.unused_type* bdkn(
    boost.spirit.unused_type* a,
    boost.fusion.kme* A_0,
    boost.mpl.gy A_1)
{
    return a;
}

internal static std.np* bdnd(
    boost.fusion.kxa* i)
{
    return *i + 24;
}

[return: MarshalAs(UnmanagedType.U1)]
internal static bool bdne(
    boost.spirit.qi.cmp* a,
    boost.spirit.classic.cvk* first,
    boost.spirit.classic.cvk* last,
    boost.spirit.jyu* context,
    boost.spirit.qi.cvm* skipper,
    std.np* attr_)
{
    return bdpu(*a, first, last, context, skipper, attr_);
}

internal static boost.fusion.kmk* bdnf(
    boost.fusion.kmk* a,
    boost.fusion.kxa* i)
{
    *a = *i;
    return a;
}

internal static boost.spirit.unused_type* bdkq(
    boost.spirit.unused_type* a,
    boost.fusion.kmk* A_0,
    boost.mpl.gy A_1)
{
    return a;
}

/// <summary>
/// Calls bdpx with the state taken from the first four slots of a and negates the result, so true
/// means bdpx returned false.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static bool bdnj(
    boost.spirit.qi.detail.gls* a,
    boost.spirit.qi.kfn* component,
    std.hv* attr)
{
    return !bdpx(component, *((boost.spirit.classic.cvk**)(a)), *((boost.spirit.classic.cvk**)((byte*)(a) + 4)), *((boost.spirit.jyi**)((byte*)(a) + 8)), *((boost.spirit.qi.cvm**)((byte*)(a) + 12)), attr);
}

internal static void bdnk(
    std.hv* val,
    boost.gz* attr,
    boost.mpl.gy __unnamed002)
{
    boost.mpl.gy b = default;
    bdqc(val, attr, b);
}

internal static void bdnl(
    Mivetix.AST.CallExpressionContent* val,
    boost.gz* attr,
    boost.mpl.gy __unnamed002)
{
    bdnv(val, attr);
}

internal static void bdnm(
    Mivetix.AST.ToolCallExpressionContent* val,
    boost.gz* attr,
    boost.mpl.gy __unnamed002)
{
    bdnu(val, attr);
}

internal static std.hv* bdnn(
    boost.fusion.kli* seq)
{
    return *seq;
}

internal static void bdno(
    Mivetix.AST.ExpressionNode* val,
    boost.gz* attr)
{
    bdrc(val, attr);
}

internal static boost.phoenix.detail.ims* bdnp(
    boost.proto.exprns_.iwo* e)
{
    return (boost.phoenix.detail.ims*)e;
}

internal static boost.phoenix.kxy* bdnr(
    boost.phoenix.kxy* t)
{
    return t;
}

/// <summary>
/// Ignores a and returns the first slot of the context.
/// </summary>
internal static boost.phoenix.kxz* bdns(
    boost.phoenix.functional.env* a,
    boost.phoenix.kxy* ctx)
{
    return *ctx;
}

internal static void bdnt(
    boost.phoenix.kxy* A_0)
{
}

internal static void bdnw(
    std.hv* val,
    boost.gz* attr)
{
    boost.mpl.gy b = default;
    bdqc(val, attr, b);
}

internal static void bdnz(
    Mivetix.AST.BinaryOpExpression* A_0)
{
}

internal static void bdoa(
    Mivetix.AST.BinaryOpExpression* A_0,
    Mivetix.AST.BinaryOpExpression* A_1)
{
}

internal static boost.fusion.kmk* bdob(
    boost.fusion.kmk* a,
    boost.fusion.kxa* it)
{
    *a = *it;
    return a;
}

internal static std.np* bdoc(
    boost.fusion.kxa* it)
{
    return *it + 24;
}

internal static boost.fusion.kme* bdod(
    boost.fusion.kme* a,
    boost.fusion.kwt* it)
{
    *a = *it;
    return a;
}

internal static std.np* bdoe(
    boost.fusion.kwt* it)
{
    return *it + 48;
}

internal static std.hv* bdof(
    boost.fusion.kli* v)
{
    return *v;
}

internal static boost.proto.exprns_.iwo* bdog(
    boost.proto.exprns_.iwo* a)
{
    return a;
}

/// <summary>
/// Returns the address 24 bytes into a CallExpressionContent.
/// </summary>
internal static std.np* bdoj(
    Mivetix.AST.CallExpressionContent* seq)
{
    return (std.np*)((byte*)(seq) + 24);
}

/// <summary>
/// Returns the address 48 bytes into a ToolCallExpressionContent.
/// </summary>
internal static std.np* bdok(
    Mivetix.AST.ToolCallExpressionContent* seq)
{
    return (std.np*)((byte*)(seq) + 48);
}

internal static std.hv* bdol(
    boost.fusion.kli* a,
    boost.mpl.mr A_0)
{
    return *a;
}

/// <summary>
/// Reinterprets e as an int pointer; bdoo does the same for the lzt context type.
/// </summary>
internal static int* bdom(
    boost.proto._value.lhd* a,
    boost.phoenix.ixa* e,
    boost.phoenix.mac* __unnamed001,
    boost.phoenix.default_actions* __unnamed002)
{
    return (int*)e;
}

internal static int* bdoo(
    boost.proto._value.lgy* a,
    boost.phoenix.ixa* e,
    boost.phoenix.lzt* __unnamed001,
    boost.phoenix.default_actions* __unnamed002)
{
    return (int*)e;
}

/// <summary>
/// Writes the same two slots as bdmj, here for the mab context.
/// </summary>
internal static boost.phoenix.mab* bdor(
    boost.phoenix._context.lfc* a,
    boost.phoenix.mab* b,
    boost.proto.exprns_.fmv* __unnamed000,
    boost.phoenix.mac* s,
    boost.phoenix.default_actions* d)
{
    *((boost.phoenix.mac**)(b)) = s;
    *((boost.phoenix.default_actions**)((byte*)(b) + 4)) = d;
    return b;
}

internal static boost.spirit.fle* bdos(
    boost.proto._value.lhc* a,
    boost.proto.exprns_.fmv* e,
    boost.phoenix.mac* __unnamed001,
    boost.phoenix.default_actions* __unnamed002)
{
    return (boost.spirit.fle*)e;
}

/// <summary>
/// Reinterprets e, with a selecting the overload and s and d ignored; bdox and bdpa do the same.
/// </summary>
internal static boost.mpl.mr* bdot(
    boost.proto.detail.fie.mbb* a,
    boost.proto.exprns_.isi* e,
    boost.phoenix.lzt* s,
    boost.phoenix.default_actions* d)
{
    return (boost.mpl.mr*)e;
}

internal static boost.phoenix.mac* bdov(
    boost.proto.fio.ljz* a,
    boost.spirit.fle* e,
    boost.phoenix.mab* s,
    boost.phoenix.default_actions* d)
{
    return *s;
}

internal static boost.spirit.fle* bdow(
    boost.proto.flj.lli* a,
    boost.spirit.fle* b,
    boost.spirit.fle* e,
    boost.phoenix.mab* s,
    boost.phoenix.default_actions* d)
{
    return b;
}

internal static boost.mpl.mr* bdox(
    boost.proto.fjk.mbo* a,
    boost.proto.exprns_.isi* e,
    boost.phoenix.lzt* s,
    boost.phoenix.default_actions* d)
{
    return (boost.mpl.mr*)e;
}

internal static boost.phoenix.mab* bdoz(
    boost.proto._state.jte* a,
    boost.spirit.fle* __unnamed000,
    boost.phoenix.mab* s,
    boost.phoenix.default_actions* __unnamed002)
{
    return s;
}

internal static boost.mpl.mr* bdpa(
    boost.proto._value.lgx* a,
    boost.proto.exprns_.iwq* e,
    boost.phoenix.lzt* __unnamed001,
    boost.phoenix.default_actions* __unnamed002)
{
    return (boost.mpl.mr*)e;
}

internal static boost.proto.exprns_.iwq* bdpb(
    boost.proto.fkc.mcl* a,
    boost.proto.exprns_.isi* e,
    boost.phoenix.lzt* __unnamed001,
    boost.phoenix.default_actions* __unnamed002)
{
    return (boost.proto.exprns_.iwq*)e;
}

/// <summary>
/// Returns an address one byte into e, not e itself.
/// </summary>
internal static boost.phoenix.dkz* bdpd(
    boost.proto.fkh.mcr* a,
    boost.proto.exprns_.isi* e,
    boost.phoenix.lzt* __unnamed001,
    boost.phoenix.default_actions* __unnamed002)
{
    return (boost.phoenix.dkz*)((byte*)(e) + 1);
}

/// <summary>
/// Writes the two slots of the lzs context. bdph, bdpi, bdpj and bdpk are the matching value,
/// state-slot and pass-through steps.
/// </summary>
internal static boost.phoenix.lzs* bdpg(
    boost.phoenix._context.lfa* a,
    boost.phoenix.lzs* b,
    boost.phoenix.dkz* __unnamed000,
    boost.phoenix.lzt* s,
    boost.phoenix.default_actions* d)
{
    *((boost.phoenix.lzt**)(b)) = s;
    *((boost.phoenix.default_actions**)((byte*)(b) + 4)) = d;
    return b;
}

internal static boost.spirit.fle* bdph(
    boost.proto._value.lgw* a,
    boost.phoenix.dkz* e,
    boost.phoenix.lzt* __unnamed001,
    boost.phoenix.default_actions* __unnamed002)
{
    return (boost.spirit.fle*)e;
}

internal static boost.phoenix.lzt* bdpi(
    boost.proto.fio.ljv* a,
    boost.spirit.fle* e,
    boost.phoenix.lzs* s,
    boost.phoenix.default_actions* d)
{
    return *s;
}

internal static boost.spirit.fle* bdpj(
    boost.proto.flj.llg* a,
    boost.spirit.fle* b,
    boost.spirit.fle* e,
    boost.phoenix.lzs* s,
    boost.phoenix.default_actions* d)
{
    return b;
}

internal static boost.phoenix.lzs* bdpk(
    boost.proto._state.jtc* a,
    boost.spirit.fle* __unnamed000,
    boost.phoenix.lzs* s,
    boost.phoenix.default_actions* __unnamed002)
{
    return s;
}

/// <summary>
/// Unpacks the state as bdkf does, but calls bdwf with component cast to ixf, a default gy tag and
/// a BinaryExpressionElem attribute, then negates the result.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static bool bdpl(
    boost.spirit.qi.detail.iei* a,
    boost.spirit.qi.ixe* component,
    Mivetix.AST.BinaryExpressionElem* attr)
{
    boost.spirit.classic.cvk* b = default;
    boost.spirit.classic.cvk* c = default;
    boost.spirit.jyd* d = default;
    boost.spirit.qi.cvm* e = *((boost.spirit.qi.cvm**)((byte*)(a) + 12));
    d = *((boost.spirit.jyd**)((byte*)(a) + 8));
    c = *((boost.spirit.classic.cvk**)((byte*)(a) + 4));
    b = *((boost.spirit.classic.cvk**)(a));
    boost.mpl.gy f = default;
    return !bdwf((boost.spirit.qi.ixf*)component, b, c, d, e, attr, f);
}

/// <summary>
/// Stores the seq pointer into *a, whereas bdpq ignores seq and returns a unchanged.
/// </summary>
internal static boost.fusion.mcx* bdpp(
    boost.fusion.mcx* a,
    boost.fusion.ixs* seq)
{
    *a = seq;
    return a;
}

internal static boost.fusion.ceq* bdpq(
    boost.fusion.ceq* a,
    boost.fusion.ixs* seq)
{
    return a;
}

internal static void bdpy(
    Mivetix.AST.ExpressionNode* val,
    boost.gz* attr,
    boost.mpl.gy __unnamed002)
{
    bdrc(val, attr);
}

/// <summary>
/// bdqd reads env from offset 0 of a mab context and bdqe reads actions from offset 4. bdqf and
/// bdqg do the same for lzs, matching what bdkv and bdjy store.
/// </summary>
internal static boost.phoenix.mac* bdqd(
    boost.phoenix.mab* ctx)
{
    return *ctx;
}

internal static boost.phoenix.default_actions* bdqe(
    boost.phoenix.mab* ctx)
{
    return *((boost.phoenix.mab*)((byte*)(ctx) + 4));
}

internal static boost.phoenix.lzt* bdqf(
    boost.phoenix.lzs* ctx)
{
    return *ctx;
}

internal static boost.phoenix.default_actions* bdqg(
    boost.phoenix.lzs* ctx)
{
    return *((boost.phoenix.lzs*)((byte*)(ctx) + 4));
}

}
