/*
 * Low-level pointer helpers used while parsing tool-call and While/Wend statements into AST nodes.
 * Some helpers fill a four-slot parse frame with the first and last iterators, the context and the
 * skipper at byte offsets 0, 4, 8 and 12. Others unpack that frame and forward the slots to a
 * component parse routine, often negating its result. Iterator-like wrappers each hold one pointer
 * to a statement node, and accessors add fixed byte offsets to reach its members: 4 and 52 in
 * ToolCallStatement, 16 in WhileWendStatement. Every offset assumes 4-byte pointers, so frame
 * writers, frame readers and member accessors must change together.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Runtime.InteropServices;

using std;
using am;
using Mivetix.AST;

internal partial class Module1
{
  /// <summary>
  /// Unmanaged two-argument delete taking the pointer and a uint. PreserveSig keeps the native
  /// signature as declared. SuppressUnmanagedCodeSecurity skips the unmanaged-code permission stack
  /// walk on each call.
  /// </summary>
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void delete(void* p0, uint p1);

  /// <summary>
  /// One-argument overload of the same unmanaged delete, with the same attributes.
  /// </summary>
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void delete(void* p0);

  /// <summary>
  /// Reads the pointer held in the first slot of a. bndy writes that slot, so a value stored there
  /// by bndy comes back unchanged.
  /// </summary>
  internal static unsafe boost.spirit.qi.detail.vpj* bndx(boost.detail.vta* a) => *(boost.spirit.qi.detail.vpj**) a;

  /// <summary>
  /// Stores v in the first slot of a and returns a, so the call can serve as an initializer
  /// expression.
  /// </summary>
  internal static unsafe boost.detail.vta* bndy(boost.detail.vta* a, boost.spirit.qi.detail.vpj* v)
  {
    *(boost.spirit.qi.detail.vpj**) a = v;
    return a;
  }

  /// <summary>
  /// Returns v unchanged; the int argument is not read.
  /// </summary>
  internal static unsafe boost.spirit.qi.detail.vpj* bndz(boost.spirit.qi.detail.vpj* v, int __unnamed001) => v;

  /// <summary>
  /// The first slot of s holds a ToolCallStatement pointer; it is returned without a null check.
  /// </summary>
  internal static unsafe Mivetix.AST.ToolCallStatement* bnea(boost.fusion.vhx* s) => *(Mivetix.AST.ToolCallStatement**) s;

  /// <summary>
  /// Fills the frame with first at byte 0, last at 4, context at 8 and skipper at 12. bnet, bnft,
  /// bngr and bnge read these exact offsets back, so the layout here and in bnee must stay in step
  /// with them.
  /// </summary>
  internal static unsafe boost.spirit.qi.detail.vnm* bneb(
    boost.spirit.qi.detail.vnm* a,
    boost.spirit.classic.cvk* first,
    boost.spirit.classic.cvk* last,
    boost.spirit.vhs* context,
    boost.spirit.qi.cvm* skipper)
  {
    *(boost.spirit.classic.cvk**) a = first;
    *(boost.spirit.classic.cvk**) ((IntPtr) a + 4) = last;
    *(boost.spirit.vhs**) ((IntPtr) a + 8) = context;
    *(boost.spirit.qi.cvm**) ((IntPtr) a + 12) = skipper;
    return a;
  }

  /// <summary>
  /// Same read as bnea; the mr argument only selects this overload.
  /// </summary>
  internal static unsafe Mivetix.AST.ToolCallStatement* bned(boost.fusion.vhx* s, boost.mpl.mr __unnamed001) => *(Mivetix.AST.ToolCallStatement**) s;

  /// <summary>
  /// Same layout as bneb, with the same requirement to match the frame readers.
  /// </summary>
  internal static unsafe boost.spirit.qi.detail.vnm* bnee(
    boost.spirit.qi.detail.vnm* a,
    boost.spirit.classic.cvk* first_,
    boost.spirit.classic.cvk* last_,
    boost.spirit.vhs* context_,
    boost.spirit.qi.cvm* skipper_)
  {
    *(boost.spirit.classic.cvk**) a = first_;
    *(boost.spirit.classic.cvk**) ((IntPtr) a + 4) = last_;
    *(boost.spirit.vhs**) ((IntPtr) a + 8) = context_;
    *(boost.spirit.qi.cvm**) ((IntPtr) a + 12) = skipper_;
    return a;
  }

  /// <summary>
  /// Stores seq as the single pointer slot of a vtc; bnen and bneq store the same way.
  /// </summary>
  internal static unsafe boost.fusion.vtc* bnef(boost.fusion.vtc* a, boost.fusion.vpm* seq)
  {
    *(boost.fusion.vpm**) a = seq;
    return a;
  }

  /// <summary>
  /// bneg, bnem and bnep (for vtd) and bnei, bnek and bneo (for vti) each keep a ToolCallStatement
  /// pointer in their first slot. Accessors such as bner later read it back.
  /// </summary>
  internal static unsafe boost.fusion.vtd* bneg(boost.fusion.vtd* a, Mivetix.AST.ToolCallStatement* seq)
  {
    *(Mivetix.AST.ToolCallStatement**) a = seq;
    return a;
  }

  /// <summary>
  /// Returns a without storing seq; a ceq gets no pointer written here.
  /// </summary>
  internal static unsafe boost.fusion.ceq* bneh(boost.fusion.ceq* a, boost.fusion.vpm* seq) => a;

  internal static unsafe boost.fusion.vti* bnei(boost.fusion.vti* a, Mivetix.AST.ToolCallStatement* seq)
  {
    *(Mivetix.AST.ToolCallStatement**) a = seq;
    return a;
  }

  internal static unsafe boost.fusion.vti* bnek(boost.fusion.vti* a, Mivetix.AST.ToolCallStatement* seq)
  {
    *(Mivetix.AST.ToolCallStatement**) a = seq;
    return a;
  }

  /// <summary>
  /// Same as bneh: returns a and ignores the sequence argument.
  /// </summary>
  internal static unsafe boost.fusion.ceq* bnel(boost.fusion.ceq* a, boost.fusion.vpm* A_0) => a;

  internal static unsafe boost.fusion.vtd* bnem(boost.fusion.vtd* a, Mivetix.AST.ToolCallStatement* seq)
  {
    *(Mivetix.AST.ToolCallStatement**) a = seq;
    return a;
  }

  internal static unsafe boost.fusion.vtc* bnen(boost.fusion.vtc* a, boost.fusion.vpm* t)
  {
    *(boost.fusion.vpm**) a = t;
    return a;
  }

  /// <summary>
  /// The int argument only distinguishes this overload; only in_seq is stored.
  /// </summary>
  internal static unsafe boost.fusion.vti* bneo(
    boost.fusion.vti* a,
    Mivetix.AST.ToolCallStatement* in_seq,
    int __unnamed001)
  {
    *(Mivetix.AST.ToolCallStatement**) a = in_seq;
    return a;
  }

  internal static unsafe boost.fusion.vtd* bnep(
    boost.fusion.vtd* a,
    Mivetix.AST.ToolCallStatement* in_seq,
    int __unnamed001)
  {
    *(Mivetix.AST.ToolCallStatement**) a = in_seq;
    return a;
  }

  internal static unsafe boost.fusion.vtc* bneq(boost.fusion.vtc* a, boost.fusion.vpm* in_cons)
  {
    *(boost.fusion.vpm**) a = in_cons;
    return a;
  }

  /// <summary>
  /// Reads the stored statement pointer back as int*, which addresses the statement's member at
  /// offset 0 (compare bngk).
  /// </summary>
  internal static unsafe int* bner(boost.fusion.vtd* i) => *(int**) i;

  /// <summary>
  /// Reads the first slot of a vtr as a component pointer.
  /// </summary>
  internal static unsafe boost.spirit.qi.cvh* bnes(boost.fusion.vtr* i) => *(boost.spirit.qi.cvh**) i;

  /// <summary>
  /// Unpacks the frame and calls bnfn with the int at the start of component, writing into attr.
  /// The result is negated, so this returns true exactly when bnfn returns false. bnfc is the
  /// non-negated form that takes the slots as separate arguments.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bnet(boost.spirit.qi.detail.vnm* a, boost.spirit.qi.cvh* component, int* attr)
  {
    // Slots are read from offset 12 down to 0; the order does not matter because the frame is only
    // read here.
    boost.spirit.qi.cvm* skipper = *(boost.spirit.qi.cvm**) ((IntPtr) a + 12);
    boost.spirit.vhs* context = *(boost.spirit.vhs**) ((IntPtr) a + 8);
    boost.spirit.classic.cvk* last = *(boost.spirit.classic.cvk**) ((IntPtr) a + 4);
    boost.spirit.classic.cvk* first = *(boost.spirit.classic.cvk**) a;
    return !Module1.bnfn(*(int*) component, first, last, context, skipper, attr);
  }

  /// <summary>
  /// Copies the pointer value held in i and advances it by 4 bytes. For example, a vtc holding
  /// address P yields a vts holding P+4. bnex does the same.
  /// </summary>
  internal static unsafe boost.fusion.vts* bneu(boost.fusion.vts* a, boost.fusion.vtc* i)
  {
    *(int*) a = *(int*) i + 4;
    return a;
  }

  /// <summary>
  /// Copies the first int of i with no offset, unlike bneu.
  /// </summary>
  internal static unsafe boost.fusion.vtt* bnev(boost.fusion.vtt* a, boost.fusion.vtd* i)
  {
    *(int*) a = *(int*) i;
    return a;
  }

  internal static unsafe boost.fusion.vts* bnex(boost.fusion.vts* a, boost.fusion.vtc* i)
  {
    *(int*) a = *(int*) i + 4;
    return a;
  }

  /// <summary>
  /// Reinterprets the vtr as a vtc without copying, so vtc readers such as bnfb see the same first
  /// slot.
  /// </summary>
  internal static unsafe boost.fusion.vtc* bney(boost.fusion.vtr* a) => (boost.fusion.vtc*) a;

  /// <summary>
  /// Stores a vpn pointer in the first slot of the vts.
  /// </summary>
  internal static unsafe boost.fusion.vts* bnez(boost.fusion.vts* a, boost.fusion.vpn* in_cons)
  {
    *(boost.fusion.vpn**) a = in_cons;
    return a;
  }

  internal static unsafe int* bnfa(boost.fusion.vtd* i) => *(int**) i;

  internal static unsafe boost.spirit.qi.cvh* bnfb(boost.fusion.vtc* i) => *(boost.spirit.qi.cvh**) i;

  /// <summary>
  /// Forwards to bnfn with the component's leading int and returns its result unchanged.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bnfc(
    boost.spirit.qi.cvh* a,
    boost.spirit.classic.cvk* first,
    boost.spirit.classic.cvk* last,
    boost.spirit.vhs* context,
    boost.spirit.qi.cvm* skipper,
    int* attr_)
  {
    return Module1.bnfn(*(int*) a, first, last, context, skipper, attr_);
  }

  internal static unsafe boost.fusion.vtt* bnfd(boost.fusion.vtt* a, boost.fusion.vtd* i)
  {
    *(int*) a = *(int*) i;
    return a;
  }

  /// <summary>
  /// Returns a and never reads the iterator. bnfo, bngd, bngn, bnhb, bnhk, bnln and bnlr follow the
  /// same pattern.
  /// </summary>
  internal static unsafe boost.spirit.unused_type* bnfe(boost.spirit.unused_type* a, boost.fusion.vtt* i) => a;

  internal static unsafe boost.spirit.qi.cqu* bnff(boost.fusion.vue* i) => *(boost.spirit.qi.cqu**) i;

  /// <summary>
  /// Advances the stored pointer by 28 bytes: a vts holding P gives a krp holding P+28. bnfk is
  /// identical.
  /// </summary>
  internal static unsafe boost.fusion.krp* bnfh(boost.fusion.krp* a, boost.fusion.vts* i)
  {
    *(int*) a = *(int*) i + 28;
    return a;
  }

  internal static unsafe boost.fusion.krp* bnfk(boost.fusion.krp* a, boost.fusion.vts* i)
  {
    *(int*) a = *(int*) i + 28;
    return a;
  }

  /// <summary>
  /// Reinterprets the vue as a vts, so bnff and bnfp read the same first slot.
  /// </summary>
  internal static unsafe boost.fusion.vts* bnfl(boost.fusion.vue* a) => (boost.fusion.vts*) a;

  internal static unsafe boost.spirit.qi.cvh* bnfm(boost.fusion.vtc* i) => *(boost.spirit.qi.cvh**) i;

  /// <summary>
  /// The hb argument only selects this overload; the read matches the one-argument bnfa.
  /// </summary>
  internal static unsafe int* bnfa(boost.fusion.vtd* i, boost.mpl.hb __unnamed001) => *(int**) i;

  internal static unsafe boost.fusion.vtt* bnfd(
    boost.fusion.vtt* a,
    boost.fusion.vtd* i,
    boost.mpl.hb __unnamed001)
  {
    *(int*) a = *(int*) i;
    return a;
  }

  internal static unsafe boost.spirit.unused_type* bnfo(boost.spirit.unused_type* a, boost.fusion.vtt* i) => a;

  internal static unsafe boost.spirit.qi.cqu* bnfp(boost.fusion.vts* i) => *(boost.spirit.qi.cqu**) i;

  /// <summary>
  /// Follows the stored ToolCallStatement pointer and adds 4 to reach its ToolMethodIdentifier
  /// member. bnga, bngv and bnhf use the same offset, and bnhh applies it to a direct statement
  /// pointer.
  /// </summary>
  internal static unsafe Mivetix.AST.ToolMethodIdentifier* bnfs(boost.fusion.vtt* i) => (Mivetix.AST.ToolMethodIdentifier*) ((IntPtr) *(int**) i + 4);

  /// <summary>
  /// Same frame unpacking as bnet, but forwards to bngm with a ToolMethodIdentifier target. The
  /// result is negated.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bnft(
    boost.spirit.qi.detail.vnm* a,
    boost.spirit.qi.ihz* component,
    Mivetix.AST.ToolMethodIdentifier* attr)
  {
    boost.spirit.qi.cvm* skipper = *(boost.spirit.qi.cvm**) ((IntPtr) a + 12);
    boost.spirit.vhs* context = *(boost.spirit.vhs**) ((IntPtr) a + 8);
    boost.spirit.classic.cvk* last = *(boost.spirit.classic.cvk**) ((IntPtr) a + 4);
    boost.spirit.classic.cvk* first = *(boost.spirit.classic.cvk**) a;
    // The leading int of component is passed by value, not the component pointer itself.
    return !Module1.bngm(*(int*) component, first, last, context, skipper, attr);
  }

  internal static unsafe boost.fusion.vuj* bnfu(boost.fusion.vuj* a, boost.fusion.vtt* i)
  {
    *(int*) a = *(int*) i;
    return a;
  }

  internal static unsafe boost.spirit.qi.cqu* bnfw(boost.fusion.vts* i) => *(boost.spirit.qi.cqu**) i;

  internal static unsafe int* bnfx(boost.fusion.vtd* i) => *(int**) i;

  internal static unsafe boost.fusion.vtt* bnfy(boost.fusion.vtt* a, boost.fusion.vtd* i)
  {
    *(int*) a = *(int*) i;
    return a;
  }

  internal static unsafe boost.spirit.unused_type* bnfo(
    boost.spirit.unused_type* a,
    boost.fusion.vtt* A_0,
    boost.mpl.gy A_1)
  {
    return a;
  }

  internal static unsafe Mivetix.AST.ToolMethodIdentifier* bnga(boost.fusion.vtt* i) => (Mivetix.AST.ToolMethodIdentifier*) ((IntPtr) *(int**) i + 4);

  /// <summary>
  /// Non-negated counterpart of bnft, taking the frame slots as separate arguments.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bngb(
    boost.spirit.qi.ihz* a,
    boost.spirit.classic.cvk* first,
    boost.spirit.classic.cvk* last,
    boost.spirit.vhs* context,
    boost.spirit.qi.cvm* skipper,
    Mivetix.AST.ToolMethodIdentifier* attr_)
  {
    return Module1.bngm(*(int*) a, first, last, context, skipper, attr_);
  }

  internal static unsafe boost.fusion.vuj* bngc(boost.fusion.vuj* a, boost.fusion.vtt* i)
  {
    *(int*) a = *(int*) i;
    return a;
  }

  internal static unsafe boost.spirit.unused_type* bngd(boost.spirit.unused_type* a, boost.fusion.vuj* i) => a;

  /// <summary>
  /// Reinterprets component as a czj and reads the four frame slots inline instead of into locals.
  /// The result of bngo is negated, as in bnet.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bnge(
    boost.spirit.qi.detail.vnm* a,
    boost.spirit.qi.cux* component,
    boost.spirit.unused_type* attr)
  {
    return !Module1.bngo((boost.spirit.qi.czj*) component, *(boost.spirit.classic.cvk**) a, *(boost.spirit.classic.cvk**) ((IntPtr) a + 4), *(boost.spirit.vhs**) ((IntPtr) a + 8), *(boost.spirit.qi.cvm**) ((IntPtr) a + 12), attr);
  }

  internal static unsafe boost.fusion.vtt* bngh(boost.fusion.vtt* a, boost.fusion.vtd* it)
  {
    *(int*) a = *(int*) it;
    return a;
  }

  internal static unsafe int* bngi(boost.fusion.vtd* it) => *(int**) it;

  /// <summary>
  /// Stores a ToolCallStatement pointer in the first slot of a vtt; the int only picks the
  /// overload.
  /// </summary>
  internal static unsafe boost.fusion.vtt* bngj(
    boost.fusion.vtt* a,
    Mivetix.AST.ToolCallStatement* in_seq,
    int __unnamed001)
  {
    *(Mivetix.AST.ToolCallStatement**) a = in_seq;
    return a;
  }

  /// <summary>
  /// Reinterprets the statement pointer itself as int*, giving the member at offset 0.
  /// </summary>
  internal static unsafe int* bngk(Mivetix.AST.ToolCallStatement* seq) => (int*) seq;

  /// <summary>
  /// The first slot of a holds a czj pointer, and the tail starts 4 bytes later. Both go to bngu,
  /// whose result is returned unchanged; bnls does the same for the While/Wend frame.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bngl(
    boost.spirit.qi.cle* a,
    boost.spirit.classic.cvk* first,
    boost.spirit.classic.cvk* last,
    boost.spirit.vhs* context,
    boost.spirit.qi.cvm* skipper,
    boost.spirit.unused_type* attr_)
  {
    return Module1.bngu(*(boost.spirit.qi.czj**) a, first, last, context, skipper, attr_, (boost.fusion.clr*) ((IntPtr) a + 4));
  }

  internal static unsafe Mivetix.AST.ToolMethodIdentifier* bnga(boost.fusion.vtt* i, boost.mpl.hb __unnamed001) => (Mivetix.AST.ToolMethodIdentifier*) ((IntPtr) *(int**) i + 4);

  internal static unsafe boost.fusion.vuj* bngc(
    boost.fusion.vuj* a,
    boost.fusion.vtt* i,
    boost.mpl.hb __unnamed001)
  {
    *(int*) a = *(int*) i;
    return a;
  }

  internal static unsafe boost.spirit.unused_type* bngn(boost.spirit.unused_type* a, boost.fusion.vuj* i) => a;

  /// <summary>
  /// Adds 52 to the stored statement pointer to reach an std.np member. bngy, bnhp and bnhv use the
  /// same offset, and bnhx applies it to a direct statement pointer.
  /// </summary>
  internal static unsafe std.np* bngq(boost.fusion.vuj* i) => (std.np*) ((IntPtr) *(int**) i + 52);

  /// <summary>
  /// Unpacks the frame and lets bnhz write into attr. The value bnhz returns is dropped, so this
  /// helper returns false for every input.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bngr(
    boost.spirit.qi.detail.vnm* a,
    boost.spirit.qi.cvd* component,
    std.np* attr)
  {
    boost.spirit.qi.cvm* skipper = *(boost.spirit.qi.cvm**) ((IntPtr) a + 12);
    boost.spirit.vhs* context = *(boost.spirit.vhs**) ((IntPtr) a + 8);
    boost.spirit.classic.cvk* last = *(boost.spirit.classic.cvk**) ((IntPtr) a + 4);
    boost.spirit.classic.cvk* first = *(boost.spirit.classic.cvk**) a;
    Module1.bnhz(*(int*) component, first, last, context, skipper, attr);
    return false;
  }

  internal static unsafe boost.fusion.vti* bngs(boost.fusion.vti* a, boost.fusion.vuj* i)
  {
    *(int*) a = *(int*) i;
    return a;
  }

  internal static unsafe Mivetix.AST.ToolMethodIdentifier* bngv(boost.fusion.vtt* i) => (Mivetix.AST.ToolMethodIdentifier*) ((IntPtr) *(int**) i + 4);

  internal static unsafe boost.fusion.vuj* bngw(boost.fusion.vuj* a, boost.fusion.vtt* i)
  {
    *(int*) a = *(int*) i;
    return a;
  }

  internal static unsafe boost.spirit.unused_type* bngn(
    boost.spirit.unused_type* a,
    boost.fusion.vuj* A_0,
    boost.mpl.gy A_1)
  {
    return a;
  }

  /// <summary>
  /// Single-character test: true only when the first signed byte of a equals ch_. The comparison is
  /// exact, so a holding 'x' accepts 'x' and rejects 'X'. The context is never read.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bngx(boost.spirit.qi.cux* a, sbyte ch_, boost.spirit.vhs* __unnamed001) => *(sbyte*) a == ch_;

  internal static unsafe std.np* bngy(boost.fusion.vuj* i) => (std.np*) ((IntPtr) *(int**) i + 52);

  /// <summary>
  /// Calls bnhz and returns true whatever it reports; bnhj does the same with an extra tag.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bngz(
    boost.spirit.qi.cvd* a,
    boost.spirit.classic.cvk* first,
    boost.spirit.classic.cvk* last,
    boost.spirit.vhs* context,
    boost.spirit.qi.cvm* skipper,
    std.np* attr_)
  {
    Module1.bnhz(*(int*) a, first, last, context, skipper, attr_);
    return true;
  }

  internal static unsafe boost.fusion.vti* bnha(boost.fusion.vti* a, boost.fusion.vuj* i)
  {
    *(int*) a = *(int*) i;
    return a;
  }

  internal static unsafe boost.spirit.unused_type* bnhb(boost.spirit.unused_type* a, boost.fusion.vti* i) => a;

  /// <summary>
  /// Ignores all six arguments and returns false.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bnhd(
    boost.fusion.ceq* A_0,
    boost.fusion.vti* A_1,
    boost.fusion.ceq* A_2,
    boost.fusion.vti* A_3,
    boost.spirit.qi.detail.vnm* A_4,
    boost.mpl.hb A_5)
  {
    return false;
  }

  internal static unsafe boost.fusion.vuj* bnhe(boost.fusion.vuj* a, boost.fusion.vtt* it)
  {
    *(int*) a = *(int*) it;
    return a;
  }

  internal static unsafe Mivetix.AST.ToolMethodIdentifier* bnhf(boost.fusion.vtt* it) => (Mivetix.AST.ToolMethodIdentifier*) ((IntPtr) *(int**) it + 4);

  internal static unsafe boost.fusion.vuj* bnhg(
    boost.fusion.vuj* a,
    Mivetix.AST.ToolCallStatement* in_seq,
    int __unnamed001)
  {
    *(Mivetix.AST.ToolCallStatement**) a = in_seq;
    return a;
  }

  /// <summary>
  /// Direct form of bnhf: the statement address plus 4.
  /// </summary>
  internal static unsafe Mivetix.AST.ToolMethodIdentifier* bnhh(Mivetix.AST.ToolCallStatement* seq) => (Mivetix.AST.ToolMethodIdentifier*) ((IntPtr) seq + 4);

  /// <summary>
  /// The hb argument only selects this overload; the offset is still 52.
  /// </summary>
  internal static unsafe std.np* bngy(boost.fusion.vuj* i, boost.mpl.hb __unnamed001) => (std.np*) ((IntPtr) *(int**) i + 52);

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bnhj(
    boost.spirit.qi.cvd* a,
    boost.spirit.classic.cvk* first,
    boost.spirit.classic.cvk* last,
    boost.spirit.vhs* context,
    boost.spirit.qi.cvm* skipper,
    std.np* attr_,
    boost.mpl.hb __unnamed005)
  {
    Module1.bnhz(*(int*) a, first, last, context, skipper, attr_);
    return true;
  }

  internal static unsafe boost.fusion.vti* bnha(
    boost.fusion.vti* a,
    boost.fusion.vuj* i,
    boost.mpl.hb __unnamed001)
  {
    *(int*) a = *(int*) i;
    return a;
  }

  internal static unsafe boost.spirit.unused_type* bnhk(boost.spirit.unused_type* a, boost.fusion.vti* i) => a;

  /// <summary>
  /// Stores the context pointer in the first slot of a vnn.
  /// </summary>
  internal static unsafe boost.spirit.detail.vnn* bnhm(boost.spirit.detail.vnn* a, boost.spirit.vhs* context_)
  {
    *(boost.spirit.vhs**) a = context_;
    return a;
  }

  internal static unsafe std.np* bnhp(boost.fusion.vuj* i) => (std.np*) ((IntPtr) *(int**) i + 52);

  /// <summary>
  /// Unlike bngz and bnhj, this passes bnhz's result through to the caller.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bnhq(
    boost.spirit.qi.cmp* a,
    boost.spirit.classic.cvk* first,
    boost.spirit.classic.cvk* last,
    boost.spirit.vhs* context,
    boost.spirit.qi.cvm* skipper,
    std.np* attr_)
  {
    return Module1.bnhz(*(int*) a, first, last, context, skipper, attr_);
  }

  internal static unsafe boost.fusion.vti* bnhr(boost.fusion.vti* a, boost.fusion.vuj* i)
  {
    *(int*) a = *(int*) i;
    return a;
  }

  internal static unsafe boost.spirit.unused_type* bnhk(
    boost.spirit.unused_type* a,
    boost.fusion.vti* A_0,
    boost.mpl.gy A_1)
  {
    return a;
  }

  internal static unsafe boost.fusion.vti* bnhu(boost.fusion.vti* a, boost.fusion.vuj* it)
  {
    *(int*) a = *(int*) it;
    return a;
  }

  internal static unsafe std.np* bnhv(boost.fusion.vuj* it) => (std.np*) ((IntPtr) *(int**) it + 52);

  /// <summary>
  /// Copies the first int of f into a; l is never read.
  /// </summary>
  internal static unsafe boost.fusion.deq* bnhw(
    boost.fusion.deq* a,
    boost.fusion.vvj* f,
    boost.fusion.vvk* l)
  {
    *(int*) a = *(int*) f;
    return a;
  }

  /// <summary>
  /// Statement address plus 52, the direct form of bngq.
  /// </summary>
  internal static unsafe std.np* bnhx(Mivetix.AST.ToolCallStatement* seq) => (std.np*) ((IntPtr) seq + 52);

  /// <summary>
  /// Returns a; both sequence arguments are ignored.
  /// </summary>
  internal static unsafe boost.fusion.nil_* bnhy(
    boost.fusion.nil_* a,
    boost.fusion.vvk* A_0,
    boost.fusion.vvk* A_1)
  {
    return a;
  }

  /// <summary>
  /// Reads an hv pointer from the first slot; bnim and bnin do the same on a vvj.
  /// </summary>
  internal static unsafe std.hv* bnic(boost.fusion.vvm* i) => *(std.hv**) i;

  /// <summary>
  /// Reinterprets the vvm as a vvj so the same hv slot can be read through vvj helpers.
  /// </summary>
  internal static unsafe boost.fusion.vvj* bnif(boost.fusion.vvm* a) => (boost.fusion.vvj*) a;

  /// <summary>
  /// Copies the hv pointer from a into b and returns b, the destination. Most helpers here return
  /// their first argument instead; bnil does the same as this one for a dfq.
  /// </summary>
  internal static unsafe boost.fusion.dfp* bnik(boost.fusion.vvg* a, boost.fusion.dfp* b)
  {
    *(std.hv**) b = *(std.hv**) a;
    return b;
  }

  internal static unsafe boost.fusion.dfq* bnil(boost.fusion.vvg* a, boost.fusion.dfq* b)
  {
    *(std.hv**) b = *(std.hv**) a;
    return b;
  }

  internal static unsafe std.hv* bnim(boost.fusion.vvj* i) => *(std.hv**) i;

  internal static unsafe std.hv* bnin(boost.fusion.vvj* i) => *(std.hv**) i;

  /// <summary>
  /// Returns x unchanged; the vnn argument is not read. bnip behaves the same apart from its tag.
  /// </summary>
  internal static unsafe std.hv* bnio(
    boost.spirit.detail.vnn* a,
    std.hv* x)
  {
    return x;
  }

  internal static unsafe std.hv* bnip(
    boost.spirit.detail.vnn* a,
    std.hv* val,
    boost.mpl.hb __unnamed001)
  {
    return val;
  }

  /// <summary>
  /// Placement new: returns _Where without allocating and ignores the size. The caller must supply
  /// storage large enough for the object.
  /// </summary>
  internal static unsafe void* @new(uint __unnamed000, void* _Where, __clr_placement_new_t __unnamed002) => _Where;

  /// <summary>
  /// Matching placement delete does nothing; the storage stays owned by whoever supplied _Where.
  /// </summary>
  internal static unsafe void delete(void* A_0, void* A_1, __clr_placement_new_t A_2)
  {
  }

  /// <summary>
  /// Zeroes the first int of a and returns it; bnke does the same for a use.
  /// </summary>
  internal static unsafe boost.usd* bnka(boost.usd* a)
  {
    *(int*) a = 0;
    return a;
  }

  /// <summary>
  /// Stores subject in the first slot of a vao; bnkf does the same for a vha.
  /// </summary>
  internal static unsafe boost.spirit.qi.vao* bnkd(boost.spirit.qi.vao* a, boost.spirit.qi.usa* subject)
  {
    *(boost.spirit.qi.usa**) a = subject;
    return a;
  }

  internal static unsafe boost.use* bnke(boost.use* a)
  {
    *(int*) a = 0;
    return a;
  }

  internal static unsafe boost.vha* bnkf(boost.vha* a, boost.spirit.qi.usa* t)
  {
    *(boost.spirit.qi.usa**) a = t;
    return a;
  }

  /// <summary>
  /// Calls bnkl with a default hb tag to fill r from expr, then returns r so the call can be used
  /// as an expression.
  /// </summary>
  internal static unsafe boost.spirit.qi.usa* bkve(boost.spirit.qi.usa* r, boost.proto.exprns_.twy* expr)
  {
    boost.mpl.hb hb = default(boost.mpl.hb);
    Module1.bnkl(r, expr, hb);
    return r;
  }

  internal static unsafe boost.spirit.qi.usa* bnkh(boost.spirit.qi.usa* v) => v;

  /// <summary>
  /// Reads the first slot of a vzg; bnkj writes it, mirroring bndx and bndy.
  /// </summary>
  internal static unsafe boost.spirit.qi.usa* bnki(boost.detail.vzg* a) => *(boost.spirit.qi.usa**) a;

  internal static unsafe boost.detail.vzg* bnkj(boost.detail.vzg* a, boost.spirit.qi.usa* v)
  {
    *(boost.spirit.qi.usa**) a = v;
    return a;
  }

  /// <summary>
  /// Returns v; the int argument is unused.
  /// </summary>
  internal static unsafe boost.spirit.qi.usa* bnkk(boost.spirit.qi.usa* v, int __unnamed001) => v;

  /// <summary>
  /// Reads an int from the start of function_obj_ptr and the WhileWendStatement pointer from the
  /// first slot of the context. It then calls bnla with a default gy tag.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bnkt(
    boost.detail.function.function_buffer* function_obj_ptr,
    boost.spirit.classic.cvk* a0,
    boost.spirit.classic.cvk* a1,
    boost.spirit.vhf* a2,
    boost.spirit.qi.cvm* a3)
  {
    int num = *(int*) function_obj_ptr;
    // The statement pointer is taken from the context before bnla runs, so a2 must already hold it
    // on entry.
    Mivetix.AST.WhileWendStatement* whileWendStatementPtr = *(Mivetix.AST.WhileWendStatement**) a2;
    boost.mpl.gy gy = default(boost.mpl.gy);
    return Module1.bnla(num, a0, a1, a2, a3, whileWendStatementPtr, gy);
  }

  /// <summary>
  /// Same forwarding as bnkt, but passes the component pointer reinterpreted as a txt instead of an
  /// int read from a buffer.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bnkv(
    boost.spirit.qi.detail.txs* a,
    boost.spirit.classic.cvk* first,
    boost.spirit.classic.cvk* last,
    boost.spirit.vhf* context,
    boost.spirit.qi.cvm* skipper)
  {
    boost.spirit.qi.txt* a1 = (boost.spirit.qi.txt*) a;
    Mivetix.AST.WhileWendStatement* whileWendStatementPtr = *(Mivetix.AST.WhileWendStatement**) context;
    boost.mpl.gy gy = default(boost.mpl.gy);
    return Module1.bnla(a1, first, last, context, skipper, whileWendStatementPtr, gy);
  }

  /// <summary>
  /// Reads the first slot of seq as a WhileWendStatement pointer; bnkz, bnlb and bnle read the same
  /// slot.
  /// </summary>
  internal static unsafe Mivetix.AST.WhileWendStatement* bnkw(boost.fusion.vhj* seq) => *(Mivetix.AST.WhileWendStatement**) seq;

  /// <summary>
  /// Like bnkv, except the statement pointer comes directly as attr_ instead of from the context.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bnkx(
    boost.spirit.qi.txt* a,
    boost.spirit.classic.cvk* first,
    boost.spirit.classic.cvk* last,
    boost.spirit.vhf* context,
    boost.spirit.qi.cvm* skipper,
    Mivetix.AST.WhileWendStatement* attr_)
  {
    boost.mpl.gy gy = default(boost.mpl.gy);
    return Module1.bnla(a, first, last, context, skipper, attr_, gy);
  }

  internal static unsafe Mivetix.AST.WhileWendStatement* bnkz(boost.fusion.vhj* seq) => *(Mivetix.AST.WhileWendStatement**) seq;

  internal static unsafe Mivetix.AST.WhileWendStatement* bnlb(boost.fusion.vhj* s) => *(Mivetix.AST.WhileWendStatement**) s;

  /// <summary>
  /// Builds the While/Wend frame with the same 0/4/8/12 layout as bneb, but with a vhf context.
  /// bnlo, bnlv and bnmd read it back at those offsets; bnlf is identical.
  /// </summary>
  internal static unsafe boost.spirit.qi.detail.vyt* bnlc(
    boost.spirit.qi.detail.vyt* a,
    boost.spirit.classic.cvk* first,
    boost.spirit.classic.cvk* last,
    boost.spirit.vhf* context,
    boost.spirit.qi.cvm* skipper)
  {
    *(boost.spirit.classic.cvk**) a = first;
    *(boost.spirit.classic.cvk**) ((IntPtr) a + 4) = last;
    *(boost.spirit.vhf**) ((IntPtr) a + 8) = context;
    *(boost.spirit.qi.cvm**) ((IntPtr) a + 12) = skipper;
    return a;
  }

  internal static unsafe Mivetix.AST.WhileWendStatement* bnle(boost.fusion.vhj* s, boost.mpl.mr __unnamed001) => *(Mivetix.AST.WhileWendStatement**) s;

  internal static unsafe boost.spirit.qi.detail.vyt* bnlf(
    boost.spirit.qi.detail.vyt* a,
    boost.spirit.classic.cvk* first_,
    boost.spirit.classic.cvk* last_,
    boost.spirit.vhf* context_,
    boost.spirit.qi.cvm* skipper_)
  {
    *(boost.spirit.classic.cvk**) a = first_;
    *(boost.spirit.classic.cvk**) ((IntPtr) a + 4) = last_;
    *(boost.spirit.vhf**) ((IntPtr) a + 8) = context_;
    *(boost.spirit.qi.cvm**) ((IntPtr) a + 12) = skipper_;
    return a;
  }

  /// <summary>
  /// bnlg, bnlk and bnlm (for vzw) and bnlh, bnlj and bnll (for wab) each keep a WhileWendStatement
  /// pointer in their first slot.
  /// </summary>
  internal static unsafe boost.fusion.vzw* bnlg(
    boost.fusion.vzw* a,
    Mivetix.AST.WhileWendStatement* seq)
  {
    *(Mivetix.AST.WhileWendStatement**) a = seq;
    return a;
  }

  internal static unsafe boost.fusion.wab* bnlh(
    boost.fusion.wab* a,
    Mivetix.AST.WhileWendStatement* seq)
  {
    *(Mivetix.AST.WhileWendStatement**) a = seq;
    return a;
  }

  internal static unsafe boost.fusion.wab* bnlj(
    boost.fusion.wab* a,
    Mivetix.AST.WhileWendStatement* seq)
  {
    *(Mivetix.AST.WhileWendStatement**) a = seq;
    return a;
  }

  internal static unsafe boost.fusion.vzw* bnlk(
    boost.fusion.vzw* a,
    Mivetix.AST.WhileWendStatement* seq)
  {
    *(Mivetix.AST.WhileWendStatement**) a = seq;
    return a;
  }

  internal static unsafe boost.fusion.wab* bnll(
    boost.fusion.wab* a,
    Mivetix.AST.WhileWendStatement* in_seq,
    int __unnamed001)
  {
    *(Mivetix.AST.WhileWendStatement**) a = in_seq;
    return a;
  }

  internal static unsafe boost.fusion.vzw* bnlm(
    boost.fusion.vzw* a,
    Mivetix.AST.WhileWendStatement* in_seq,
    int __unnamed001)
  {
    *(Mivetix.AST.WhileWendStatement**) a = in_seq;
    return a;
  }

  internal static unsafe boost.spirit.unused_type* bnln(boost.spirit.unused_type* a, boost.fusion.vzw* i) => a;

  /// <summary>
  /// The component's tail starts 4 bytes in, after its leading czj pointer. The result of bnly is
  /// negated, as in bnet.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bnlo(
    boost.spirit.qi.detail.vyt* a,
    boost.spirit.qi.cle* component,
    boost.spirit.unused_type* attr)
  {
    boost.fusion.clr* tail = (boost.fusion.clr*) ((IntPtr) component + 4);
    boost.spirit.qi.cvm* skipper = *(boost.spirit.qi.cvm**) ((IntPtr) a + 12);
    boost.spirit.vhf* context = *(boost.spirit.vhf**) ((IntPtr) a + 8);
    boost.spirit.classic.cvk* last = *(boost.spirit.classic.cvk**) ((IntPtr) a + 4);
    boost.spirit.classic.cvk* first = *(boost.spirit.classic.cvk**) a;
    return !Module1.bnly(*(boost.spirit.qi.czj**) component, first, last, context, skipper, attr, tail);
  }

  internal static unsafe boost.spirit.unused_type* bnlr(boost.spirit.unused_type* a, boost.fusion.vzw* i) => a;

  /// <summary>
  /// Non-negated form of bnlo, taking the frame slots as separate arguments.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bnls(
    boost.spirit.qi.cle* a,
    boost.spirit.classic.cvk* first,
    boost.spirit.classic.cvk* last,
    boost.spirit.vhf* context,
    boost.spirit.qi.cvm* skipper,
    boost.spirit.unused_type* attr_)
  {
    return Module1.bnly(*(boost.spirit.qi.czj**) a, first, last, context, skipper, attr_, (boost.fusion.clr*) ((IntPtr) a + 4));
  }

  /// <summary>
  /// Reads the stored WhileWendStatement pointer as int*, which addresses its member at offset 0.
  /// </summary>
  internal static unsafe int* bnlu(boost.fusion.vzw* i) => *(int**) i;

  /// <summary>
  /// Unpacks the While/Wend frame and forwards to bnmh with the component's leading int. The result
  /// is negated.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bnlv(
    boost.spirit.qi.detail.vyt* a,
    boost.spirit.qi.cvh* component,
    int* attr)
  {
    boost.spirit.qi.cvm* skipper = *(boost.spirit.qi.cvm**) ((IntPtr) a + 12);
    boost.spirit.vhf* context = *(boost.spirit.vhf**) ((IntPtr) a + 8);
    boost.spirit.classic.cvk* last = *(boost.spirit.classic.cvk**) ((IntPtr) a + 4);
    boost.spirit.classic.cvk* first = *(boost.spirit.classic.cvk**) a;
    return !Module1.bnmh(*(int*) component, first, last, context, skipper, attr);
  }

  /// <summary>
  /// Copies the stored statement pointer from a vzw into a wai unchanged.
  /// </summary>
  internal static unsafe boost.fusion.wai* bnlw(boost.fusion.wai* a, boost.fusion.vzw* i)
  {
    *(int*) a = *(int*) i;
    return a;
  }

  internal static unsafe boost.spirit.unused_type* bnlr(
    boost.spirit.unused_type* a,
    boost.fusion.vzw* A_0,
    boost.mpl.gy A_1)
  {
    return a;
  }

  internal static unsafe int* bnlz(boost.fusion.vzw* i) => *(int**) i;

  /// <summary>
  /// Non-negated form of bnlv.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bnma(
    boost.spirit.qi.cvh* a,
    boost.spirit.classic.cvk* first,
    boost.spirit.classic.cvk* last,
    boost.spirit.vhf* context,
    boost.spirit.qi.cvm* skipper,
    int* attr_)
  {
    return Module1.bnmh(*(int*) a, first, last, context, skipper, attr_);
  }

  internal static unsafe boost.fusion.wai* bnmb(boost.fusion.wai* a, boost.fusion.vzw* i)
  {
    *(int*) a = *(int*) i;
    return a;
  }

  /// <summary>
  /// Adds 16 to the stored WhileWendStatement pointer to reach its ExpressionNode member; bnmi uses
  /// the same offset.
  /// </summary>
  internal static unsafe Mivetix.AST.ExpressionNode* bnmc(boost.fusion.wai* i) => (Mivetix.AST.ExpressionNode*) ((IntPtr) *(int**) i + 16);

  /// <summary>
  /// Unpacks the frame and forwards to bnmu, which writes the ExpressionNode at attr. The result is
  /// negated.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bnmd(
    boost.spirit.qi.detail.vyt* a,
    boost.spirit.qi.cuv* component,
    Mivetix.AST.ExpressionNode* attr)
  {
    boost.spirit.qi.cvm* skipper = *(boost.spirit.qi.cvm**) ((IntPtr) a + 12);
    boost.spirit.vhf* context = *(boost.spirit.vhf**) ((IntPtr) a + 8);
    boost.spirit.classic.cvk* last = *(boost.spirit.classic.cvk**) ((IntPtr) a + 4);
    boost.spirit.classic.cvk* first = *(boost.spirit.classic.cvk**) a;
    return !Module1.bnmu(*(int*) component, first, last, context, skipper, attr);
  }

  internal static unsafe boost.fusion.wap* bnme(boost.fusion.wap* a, boost.fusion.wai* i)
  {
    *(int*) a = *(int*) i;
    return a;
  }

  /// <summary>
  /// The hb argument only selects this overload; the read matches the one-argument bnlz.
  /// </summary>
  internal static unsafe int* bnlz(boost.fusion.vzw* i, boost.mpl.hb __unnamed001) => *(int**) i;

  internal static unsafe boost.fusion.wai* bnmb(
    boost.fusion.wai* a,
    boost.fusion.vzw* i,
    boost.mpl.hb __unnamed001)
  {
    *(int*) a = *(int*) i;
    return a;
  }

  internal static unsafe Mivetix.AST.ExpressionNode* bnmi(boost.fusion.wai* i) => (Mivetix.AST.ExpressionNode*) ((IntPtr) *(int**) i + 16);

  /// <summary>
  /// Non-negated form of bnmd.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bnmj(
    boost.spirit.qi.cuv* a,
    boost.spirit.classic.cvk* first,
    boost.spirit.classic.cvk* last,
    boost.spirit.vhf* context,
    boost.spirit.qi.cvm* skipper,
    Mivetix.AST.ExpressionNode* attr_)
  {
    return Module1.bnmu(*(int*) a, first, last, context, skipper, attr_);
  }

  /// <summary>
  /// Copies the stored pointer from a wai into a wap unchanged, as bnme does.
  /// </summary>
  internal static unsafe boost.fusion.wap* bnmk(boost.fusion.wap* a, boost.fusion.wai* i)
  {
    *(int*) a = *(int*) i;
    return a;
  }
}
