/*
 * Unmanaged helpers for parsing call and continue statements, working through raw pointers at
 * fixed byte offsets. Most of them store a pointer into the first word of a small holder and
 * return the holder, read that word back, or reach a field of a Mivetix.AST.CallStatement at byte
 * offset 4 or 28. A second group manages a tagged union: an int discriminator sits at offset 0 and
 * the payload starts at offset 4, and per-alternative destroy helpers release heap-owned payloads
 * through the unmanaged delete. Parse entry points unpack their state and forward to avfh, auxs,
 * avht or avhc, returning a success flag. Every layout here places consecutive pointers 4 bytes
 * apart.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1 {
  /// <summary>
  /// Unmanaged release routine taking a block and its byte size. The destroy helpers in this file
  /// pass the fixed size of the object they free: 4, 8, 60 or 104 bytes.
  /// </summary>
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void delete(void* p0, uint p1);

  /// <summary>
  /// Unsized overload of the same unmanaged release routine.
  /// </summary>
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void delete(void* p0);

  /// <summary>
  /// Stores the CallStatement pointer in the holder's first word and returns the holder. The int
  /// argument is ignored.
  /// </summary>
  internal static unsafe boost.fusion.dcb* auwh(boost.fusion.dcb* a, Mivetix.AST.CallStatement* in_seq, int __unnamed001) {
    *((Mivetix.AST.CallStatement**)a) = in_seq;
    return a;
  }

  internal static unsafe std.hv* auwi(Mivetix.AST.CallStatement* seq) {
    // Returns the address 4 bytes into the CallStatement itself, not a value read from there.
    return ((std.hv*)((byte*)seq + 4));
  }

  internal static unsafe std.np* auvm(boost.fusion.dcb* i, boost.mpl.hb __unnamed001) {
    // i holds a pointer to a CallStatement, so the helper reads that pointer and adds 28. The
    // result is the same field auxp reaches when given the statement directly.
    return (std.np*)(*((byte**)i) + 28);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool auwn(boost.spirit.qi.cvd* a, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.cvl* context, boost.spirit.qi.cvm* skipper, std.np* attr_, boost.mpl.hb __unnamed005) {
    // The result of auxs is discarded, so this overload reports success even when auxs fails.
    // Compare auwy, which returns that result.
    auxs(*((int*)a), first, last, context, skipper, attr_);
    return true;
  }

  /// <summary>
  /// Copies the first 4-byte word, which is the held statement pointer, read and written as an int.
  /// </summary>
  internal static unsafe boost.fusion.czs* auvp(boost.fusion.czs* a, boost.fusion.dcb* i, boost.mpl.hb __unnamed001) {
    *((int*)a) = *((int*)i);
    return a;
  }

  /// <summary>
  /// Returns the target unchanged and reads nothing from i.
  /// </summary>
  internal static unsafe boost.spirit.unused_type* auwo(boost.spirit.unused_type* a, boost.fusion.czs* i) {
    return a;
  }

  internal static unsafe boost.spirit.qi.cux* auwp(boost.fusion.ddd* i) {
    return *((boost.spirit.qi.cux**)i);
  }

  internal static unsafe boost.spirit.qi.cux* auwt(boost.fusion.ddd* i) {
    return *((boost.spirit.qi.cux**)i);
  }

  /// <summary>
  /// Copies the cux pointer held in f's first word. l is not read.
  /// </summary>
  internal static unsafe boost.fusion.deq* auwu(boost.fusion.deq* a, boost.fusion.dev* f, boost.fusion.dew* l) {
    *((boost.spirit.qi.cux**)a) = *((boost.spirit.qi.cux**)f);
    return a;
  }

  /// <summary>
  /// Only the head pointer is stored; the nil_ tail takes no space in the holder.
  /// </summary>
  internal static unsafe boost.fusion.deq* auwv(boost.fusion.deq* a, std.hv* in_car, boost.fusion.nil_* in_cdr) {
    *((std.hv**)a) = in_car;
    return a;
  }

  internal static unsafe boost.fusion.nil_* auww(boost.fusion.nil_* a, boost.fusion.dew* A_0, boost.fusion.dew* A_1) {
    return a;
  }

  /// <summary>
  /// Same offset-28 computation as auvm, with no tag argument.
  /// </summary>
  internal static unsafe std.np* auwx(boost.fusion.dcb* i) {
    return (std.np*)(*((byte**)i) + 28);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool auwy(boost.spirit.qi.cmp* a, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.cvl* context, boost.spirit.qi.cvm* skipper, std.np* attr_) {
    // Forwards the int held in the first word of a and returns auxs's result unchanged.
    return auxs(*((int*)a), first, last, context, skipper, attr_);
  }

  internal static unsafe boost.fusion.czs* auwz(boost.fusion.czs* a, boost.fusion.dcb* i) {
    *((int*)a) = *((int*)i);
    return a;
  }

  internal static unsafe boost.spirit.unused_type* auwo(boost.spirit.unused_type* a, boost.fusion.czs* A_0, boost.mpl.gy A_1) {
    return a;
  }

  internal static unsafe std.hv* auxc(boost.fusion.dey* i) {
    return *((std.hv**)i);
  }

  internal static unsafe boost.fusion.dev* auxf(boost.fusion.dey* a) {
    return ((boost.fusion.dev*)a);
  }

  internal static unsafe boost.fusion.czs* auxi(boost.fusion.czs* a, boost.fusion.dcb* it) {
    *((int*)a) = *((int*)it);
    return a;
  }

  internal static unsafe std.np* auxj(boost.fusion.dcb* it) {
    return (std.np*)(*((byte**)it) + 28);
  }

  /// <summary>
  /// Reads the ckk pointer from the first word of a.
  /// </summary>
  internal static unsafe boost.spirit.qi.ckk* auxk(boost.cnh* a) {
    return *((boost.spirit.qi.ckk**)a);
  }

  /// <summary>
  /// Copies in the opposite direction from most helpers here: from a into b, and b is returned.
  /// </summary>
  internal static unsafe boost.fusion.dfp* auxn(boost.fusion.dep* a, boost.fusion.dfp* b) {
    *((boost.fusion.dev**)b) = *((boost.fusion.dev**)a);
    return b;
  }

  internal static unsafe boost.fusion.dfq* auxo(boost.fusion.dep* a, boost.fusion.dfq* b) {
    *((boost.fusion.dev**)b) = *((boost.fusion.dev**)a);
    return b;
  }

  /// <summary>
  /// Direct form of the offset-28 field: for a statement at address S it returns S + 28.
  /// </summary>
  internal static unsafe std.np* auxp(Mivetix.AST.CallStatement* seq) {
    return ((std.np*)((byte*)seq + 28));
  }

  internal static unsafe boost.fusion.dfp* auxq(boost.fusion.dfp* x) {
    return x;
  }

  internal static unsafe boost.fusion.dfq* auxr(boost.fusion.dfq* x) {
    return x;
  }

  /// <summary>
  /// The tag parameter only selects this overload; the pointer comes back untouched.
  /// </summary>
  internal static unsafe boost.fusion.dfp* auxq(boost.fusion.dfp* x, boost.mpl.hb __unnamed001) {
    return x;
  }

  internal static unsafe boost.fusion.dfq* auxr(boost.fusion.dfq* x, boost.mpl.hb __unnamed001) {
    return x;
  }

  internal static unsafe std.hv* auxt(boost.fusion.dev* i) {
    return *((std.hv**)i);
  }

  /// <summary>
  /// Copies the held dev pointer from a dfq holder into a dfp holder. Both holders keep the pointer
  /// in their first word.
  /// </summary>
  internal static unsafe boost.fusion.dfp* auxu(boost.fusion.dfp* a, boost.fusion.dfq* i) {
    *((boost.fusion.dev**)a) = *((boost.fusion.dev**)i);
    return a;
  }

  /// <summary>
  /// Stores the sequence address; dfq holders are filled the same way by auxw.
  /// </summary>
  internal static unsafe boost.fusion.dfp* auxv(boost.fusion.dfp* a, boost.fusion.clr* seq) {
    *((boost.fusion.clr**)a) = seq;
    return a;
  }

  internal static unsafe boost.fusion.dfq* auxw(boost.fusion.dfq* a, boost.fusion.clr* seq) {
    *((boost.fusion.clr**)a) = seq;
    return a;
  }

  internal static unsafe std.np* auxx(std.np* val) {
    return val;
  }

  internal static unsafe std.hv* auxy(boost.fusion.dev* i) {
    return *((std.hv**)i);
  }

  internal static unsafe boost.fusion.dfp* auxz(boost.fusion.dfp* a, boost.fusion.dfq* i) {
    *((boost.fusion.dev**)a) = *((boost.fusion.dev**)i);
    return a;
  }

  internal static unsafe boost.fusion.dfp* auya(boost.fusion.dfp* a, boost.fusion.clr* v) {
    *((boost.fusion.clr**)a) = v;
    return a;
  }

  internal static unsafe boost.fusion.dfq* auyb(boost.fusion.dfq* a, boost.fusion.clr* v) {
    *((boost.fusion.clr**)a) = v;
    return a;
  }

  /// <summary>
  /// Keeps only the attribute pointer, in the first word of the holder.
  /// </summary>
  internal static unsafe boost.spirit.cvp* auyc(boost.spirit.cvp* a, std.np* attribute) {
    *((std.np**)a) = attribute;
    return a;
  }

  /// <summary>
  /// Takes the dummy argument and does nothing.
  /// </summary>
  internal static unsafe void auyf(boost.cmk.dummy* a) {
  }

  internal static unsafe boost.fusion.dfp* auyg(boost.fusion.dfp* a, boost.fusion.clr* in_vec) {
    *((boost.fusion.clr**)a) = in_vec;
    return a;
  }

  internal static unsafe boost.fusion.dfq* auyh(boost.fusion.dfq* a, boost.fusion.clr* in_vec) {
    *((boost.fusion.clr**)a) = in_vec;
    return a;
  }

  /// <summary>
  /// Stores the head pointer; the nil_ tail is ignored, as in auwv.
  /// </summary>
  internal static unsafe boost.fusion.cyi* auyi(boost.fusion.cyi* a, std.np* in_car, boost.fusion.nil_* in_cdr) {
    *((std.np**)a) = in_car;
    return a;
  }

  /// <summary>
  /// Returns x unchanged; a is not used.
  /// </summary>
  internal static unsafe std.hv* auyj(boost.spirit.detail.ceo* a, std.hv* x) {
    return x;
  }

  internal static unsafe std.np* auyk(std.np* value) {
    return value;
  }

  /// <summary>
  /// Both of these attribute helpers leave dest unchanged.
  /// </summary>
  internal static unsafe void auyl(std.np* dest, std.np* attr) {
  }

  internal static unsafe void auym(std.np* dest, std.np* __unnamed001) {
  }

  internal static unsafe std.hv* auyn(boost.fusion.dge* i) {
    return *((std.hv**)i);
  }

  /// <summary>
  /// No-op overloads for one and two np arguments.
  /// </summary>
  internal static unsafe void auyo(std.np* A_0) {
  }

  internal static unsafe void auyp(std.np* A_0, std.np* A_1) {
  }

  /// <summary>
  /// Reinterprets the dge holder as a dfq holder; both keep their pointer at offset 0.
  /// </summary>
  internal static unsafe boost.fusion.dfq* auyq(boost.fusion.dge* a) {
    return ((boost.fusion.dfq*)a);
  }

  internal static unsafe std.hv* auyr(boost.spirit.detail.ceo* a, std.hv* val, boost.mpl.hb __unnamed001) {
    return val;
  }

  internal static unsafe std.hv* auys(boost.fusion.dfq* i) {
    return *((std.hv**)i);
  }

  internal static unsafe std.hv* auyt(boost.fusion.dfq* i) {
    return *((std.hv**)i);
  }

  /// <summary>
  /// The index argument is ignored and the sequence address itself is returned. The element is
  /// therefore taken to sit at offset 0.
  /// </summary>
  internal static unsafe std.hv* auyu(boost.fusion.clr* a, boost.mpl.mr index) {
    return ((std.hv*)a);
  }

  internal static unsafe std.hv* auyv(boost.fusion.clt* a, boost.mpl.mr A_0) {
    return ((std.hv*)a);
  }

  /// <summary>
  /// Placement form: it allocates nothing, ignores the size, and returns _Where as given.
  /// </summary>
  internal static unsafe void* @new(uint __unnamed000, void* _Where, cw.__clr_placement_new_t __unnamed002) {
    return _Where;
  }

  /// <summary>
  /// Matching placement release; it frees nothing.
  /// </summary>
  internal static unsafe void delete(void* A_0, void* A_1, cw.__clr_placement_new_t A_2) {
  }

  internal static unsafe void avag(boost.ckg* a) {
  }

  /// <summary>
  /// Runs the destroyer on the union's payload at offset 4. A negative discriminator is mapped back
  /// with -1 - value before dispatch. For example, a stored -3 gives logical index 2, a stored -1
  /// gives 0, and a stored 2 stays 2. Both the raw and the mapped index go to avbs.
  /// </summary>
  internal static unsafe void avaj(boost.ced* a, boost.detail.variant.destroyer* visitor) {
    int internal_which = *((int*)a);
    int logical_which;
    if (internal_which < 0 ? true : false) {
      logical_which = -1 - internal_which;
    } else {
      logical_which = internal_which;
    }
    boost.ced.has_fallback_type_ no_backup_flag = new boost.ced.has_fallback_type_();
    boost.mpl.gy tag = new boost.mpl.gy();
    avbs(internal_which, logical_which, visitor, ((void*)((byte*)a + 4)), tag, no_backup_flag, 0, 0);
  }

  /// <summary>
  /// Handles dvz and dwb alike; both paths end in avau with the same address.
  /// </summary>
  internal static unsafe void avam(boost.dvz* a) {
    avau((boost.dwb*)a);
  }

  internal static unsafe void avao(boost.dwb* a) {
    avau(a);
  }

  /// <summary>
  /// Same mapping as avaj, returned instead of dispatched. A stored -2 yields 1 and a stored 0
  /// yields 0.
  /// </summary>
  internal static unsafe int avaq(boost.ced* a) {
    int internal_which = *((int*)a);
    if (internal_which < 0 ? true : false) {
      return -1 - internal_which;
    }
    return internal_which;
  }

  internal static unsafe void* avar(boost.ckg* a) {
    return ((void*)a);
  }

  internal static unsafe boost.ckg* avas(boost.ckg* a) {
    return a;
  }

  /// <summary>
  /// Clears the stored pointer to null and returns the holder.
  /// </summary>
  internal static unsafe boost.dvz* avat(boost.dvz* a) {
    *((boost.dwb**)a) = null;
    return a;
  }

  internal static unsafe boost.spirit.qi.dwf* avax(boost.spirit.qi.dwf* a, boost.spirit.qi.dvy* subject) {
    *((boost.spirit.qi.dvy**)a) = subject;
    return a;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool avay(boost.ced* a) {
    // True exactly when the stored discriminator is negative, the case that avaq maps with -1 -
    // value.
    return (*((int*)a) < 0 ? true : false);
  }

  internal static unsafe void* avaz(boost.detail.aligned_storage.cmv* a) {
    return ((void*)a);
  }

  /// <summary>
  /// Clears the first word to null.
  /// </summary>
  internal static unsafe boost.dwb* avbb(boost.dwb* a) {
    *((boost.detail.function.dwg**)a) = null;
    return a;
  }

  internal static unsafe boost.detail.function.dwg* avbc(boost.dwb* a) {
    // Masks off the lowest bit of the stored word before using it as a pointer. For example, a
    // stored 0x00402001 yields 0x00402000, and an even value comes back unchanged.
    return (boost.detail.function.dwg*)(*((uint*)a) & 4294967294);
  }

  internal static unsafe boost.dwh* avbd(boost.dwh* a, boost.spirit.qi.dvy* t) {
    *((boost.spirit.qi.dvy**)a) = t;
    return a;
  }

  internal static unsafe boost.spirit.info.nil_* avbe(boost.spirit.info.nil_* t) {
    return t;
  }

  /// <summary>
  /// Switches the union to alternative 0. The nil_ operand carries no data, so nothing is copied
  /// into the payload.
  /// </summary>
  internal static unsafe void avbf(boost.ced* a, boost.spirit.info.nil_* operand, int __unnamed001, boost.mpl.gy __unnamed002) {
    *((int*)a) = 0;
  }

  /// <summary>
  /// Forwards to avbr with the hb tag and returns r, so calls can be chained.
  /// </summary>
  internal static unsafe boost.spirit.qi.dvy* avbh(boost.spirit.qi.dvy* r, boost.proto.exprns_.dwj* expr) {
    boost.mpl.hb tag = new boost.mpl.hb();
    avbr(r, expr, tag);
    return r;
  }

  /// <summary>
  /// Same dispatch as avaj, for callers that already hold both indices and the payload address.
  /// </summary>
  internal static unsafe void avbi(int internal_which, int logical_which, boost.detail.variant.destroyer* visitor, void* storage) {
    boost.ced.has_fallback_type_ no_backup_flag = new boost.ced.has_fallback_type_();
    boost.mpl.gy tag = new boost.mpl.gy();
    avbs(internal_which, logical_which, visitor, storage, tag, no_backup_flag, 0, 0);
  }

  internal static unsafe boost.spirit.qi.dvy* avbk(boost.spirit.qi.dvy* v) {
    return v;
  }

  internal static unsafe boost.spirit.qi.dvy* avbl(boost.detail.dwl* a) {
    return *((boost.spirit.qi.dvy**)a);
  }

  internal static unsafe boost.detail.dwl* avbm(boost.detail.dwl* a, boost.spirit.qi.dvy* v) {
    *((boost.spirit.qi.dvy**)a) = v;
    return a;
  }

  internal static unsafe boost.spirit.qi.dvy* avbn(boost.spirit.qi.dvy* v, int __unnamed001) {
    return v;
  }

  /// <summary>
  /// Writes nothing to dest and returns 0.
  /// </summary>
  internal static unsafe int avbo(void* dest, boost.spirit.info.nil_* operand) {
    return 0;
  }

  /// <summary>
  /// Overwrites the discriminator directly with the given value, negative values included.
  /// </summary>
  internal static unsafe void avbq(boost.ced* a, int which_arg) {
    *((int*)a) = which_arg;
  }

  internal static unsafe boost.proto.exprns_.dwj* avbu(boost.proto.default_generator* a, boost.proto.exprns_.dwj* e) {
    return e;
  }

  /// <summary>
  /// Copies through avcc, which treats both objects as dwz. The same routine serves the dwv and dwx
  /// overloads, so all three share that layout.
  /// </summary>
  internal static unsafe boost.spirit.qi.detail.dww* bswd(boost.spirit.qi.detail.dww* a, boost.spirit.qi.detail.dww* A_0) {
    avcc(((boost.fusion.dwz*)a), ((boost.fusion.dwz*)A_0));
    return a;
  }

  internal static unsafe boost.spirit.qi.dwv* bswe(boost.spirit.qi.dwv* a, boost.spirit.qi.dwv* A_0) {
    avcc(((boost.fusion.dwz*)a), ((boost.fusion.dwz*)A_0));
    return a;
  }

  internal static unsafe boost.spirit.qi.dwx* bswf(boost.spirit.qi.dwx* a, boost.spirit.qi.dwx* A_0) {
    avcc(((boost.fusion.dwz*)a), ((boost.fusion.dwz*)A_0));
    return a;
  }

  /// <summary>
  /// The nil_ alternative owns nothing, so destroying it does nothing.
  /// </summary>
  internal static unsafe void avcg(int internal_which, boost.detail.variant.destroyer* visitor, void* storage, boost.spirit.info.nil_* t, boost.ced.has_fallback_type_ __unnamed004, int __unnamed005) {
  }

  /// <summary>
  /// For the crg alternative, the payload's first int is passed to avek.
  /// </summary>
  internal static unsafe void avci(int internal_which, boost.detail.variant.destroyer* visitor, void* storage, boost.crg* t, boost.ced.has_fallback_type_ __unnamed004, int __unnamed005) {
    avek(*((int*)storage));
  }

  /// <summary>
  /// The payload holds a cwu pointer; avel handles null and frees the 104-byte block.
  /// </summary>
  internal static unsafe void avcj(int internal_which, boost.detail.variant.destroyer* visitor, void* storage, boost.crh* t, boost.ced.has_fallback_type_ __unnamed004, int __unnamed005) {
    avel(*((std.cwu**)storage));
  }

  /// <summary>
  /// The payload holds a cwv pointer; avem handles null and frees the 8-byte block.
  /// </summary>
  internal static unsafe void avck(int internal_which, boost.detail.variant.destroyer* visitor, void* storage, boost.cri* t, boost.ced.has_fallback_type_ __unnamed004, int __unnamed005) {
    avem(*((std.cwv**)storage));
  }

  /// <summary>
  /// Both of these dispatch overloads ignore every argument and only call ajjn.
  /// </summary>
  internal static unsafe void avcl(int A_0, boost.detail.variant.destroyer* A_1, void* A_2, boost.detail.variant.apply_visitor_unrolled* A_3, boost.ced.has_fallback_type_ A_4, int A_5) {
    ajjn();
  }

  internal static unsafe void avcm(int A_0, int A_1, boost.detail.variant.destroyer* A_2, void* A_3, boost.mpl.hb A_4, boost.ced.has_fallback_type_ A_5, boost.mpl.nh* A_6, boost.detail.variant.ni* A_7) {
    ajjn();
  }

  /// <summary>
  /// Same body as bswd; the dwv and dwx versions that follow also differ only in their pointer
  /// types.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  internal static unsafe boost.spirit.qi.detail.dww* avby(boost.spirit.qi.detail.dww* a, boost.spirit.qi.detail.dww* A_0) {
    avcc(((boost.fusion.dwz*)a), ((boost.fusion.dwz*)A_0));
    return a;
  }

  [System.Runtime.CompilerServices.SpecialName]
  internal static unsafe boost.spirit.qi.dwv* avbz(boost.spirit.qi.dwv* a, boost.spirit.qi.dwv* A_0) {
    avcc(((boost.fusion.dwz*)a), ((boost.fusion.dwz*)A_0));
    return a;
  }

  [System.Runtime.CompilerServices.SpecialName]
  internal static unsafe boost.spirit.qi.dwx* avca(boost.spirit.qi.dwx* a, boost.spirit.qi.dwx* A_0) {
    avcc(((boost.fusion.dwz*)a), ((boost.fusion.dwz*)A_0));
    return a;
  }

  /// <summary>
  /// Mixed overload that copies a dwv into a dww. It relies on both types sharing the dwz layout.
  /// </summary>
  internal static unsafe boost.spirit.qi.detail.dww* avby(boost.spirit.qi.detail.dww* a, boost.spirit.qi.dwv* p_) {
    avcc(((boost.fusion.dwz*)a), ((boost.fusion.dwz*)p_));
    return a;
  }

  /// <summary>
  /// Second set of per-alternative destroyers, selected by an hb tag. Each does the same work as
  /// avcg, avci, avcj and avck.
  /// </summary>
  internal static unsafe void avcr(int __unnamed000, boost.detail.variant.destroyer* visitor, void* storage, boost.spirit.info.nil_* __unnamed003, boost.mpl.hb __unnamed004) {
  }

  internal static unsafe void avcs(int __unnamed000, boost.detail.variant.destroyer* visitor, void* storage, boost.crg* __unnamed003, boost.mpl.hb __unnamed004) {
    avek(*((int*)storage));
  }

  internal static unsafe void avct(int __unnamed000, boost.detail.variant.destroyer* visitor, void* storage, boost.crh* __unnamed003, boost.mpl.hb __unnamed004) {
    avel(*((std.cwu**)storage));
  }

  internal static unsafe void avcu(int __unnamed000, boost.detail.variant.destroyer* visitor, void* storage, boost.cri* __unnamed003, boost.mpl.hb __unnamed004) {
    avem(*((std.cwv**)storage));
  }

  /// <summary>
  /// Views the raw payload storage as the nil_ alternative; no check of the discriminator is made.
  /// </summary>
  internal static unsafe boost.spirit.info.nil_* avcx(void* storage) {
    return ((boost.spirit.info.nil_*)storage);
  }

  /// <summary>
  /// Destroyer visit for nil_: nothing to release.
  /// </summary>
  internal static unsafe void avcy(boost.detail.variant.destroyer* a, boost.spirit.info.nil_* operand, int __unnamed001) {
  }

  internal static unsafe boost.crg* avcz(void* storage) {
    return ((boost.crg*)storage);
  }

  /// <summary>
  /// Destroyer visit for crg: its first int goes to avek.
  /// </summary>
  internal static unsafe void avda(boost.detail.variant.destroyer* a, boost.crg* operand, int __unnamed001) {
    avek(*((int*)operand));
  }

  internal static unsafe boost.crh* avdb(void* storage) {
    return ((boost.crh*)storage);
  }

  internal static unsafe void avdc(boost.detail.variant.destroyer* a, boost.crh* operand, int __unnamed001) {
    avel(*((std.cwu**)operand));
  }

  internal static unsafe boost.cri* avdd(void* storage) {
    return ((boost.cri*)storage);
  }

  internal static unsafe void avde(boost.detail.variant.destroyer* a, boost.cri* operand, int __unnamed001) {
    avem(*((std.cwv**)operand));
  }

  /// <summary>
  /// Destroys the crg payload, then frees the 4-byte object only when bit 0 of the flags is set.
  /// For example, flags 1 destroys and frees, while flags 0 or 2 only destroys. The address is
  /// returned either way.
  /// </summary>
  internal static unsafe void* avdf(boost.crg* a, uint A_0) {
    avek(*((int*)a));
    if ((A_0 & 1) != 0) {
      delete(((void*)a), 4);
    }
    return ((void*)a);
  }

  /// <summary>
  /// Same pattern for crh: avel releases the owned cwu, then bit 0 decides whether the 4-byte
  /// holder is freed too.
  /// </summary>
  internal static unsafe void* avdg(boost.crh* a, uint A_0) {
    avel(*((std.cwu**)a));
    if ((A_0 & 1) != 0) {
      delete(((void*)a), 4);
    }
    return ((void*)a);
  }

  /// <summary>
  /// Same pattern for cri, with avem releasing the owned cwv.
  /// </summary>
  internal static unsafe void* avdh(boost.cri* a, uint A_0) {
    avem(*((std.cwv**)a));
    if ((A_0 & 1) != 0) {
      delete(((void*)a), 4);
    }
    return ((void*)a);
  }

  /// <summary>
  /// Returns b; the expression, state and data arguments are not used.
  /// </summary>
  internal static unsafe boost.fusion.nil_* avdm(boost.proto.cto.dxp* a, boost.fusion.nil_* b, boost.proto.exprns_.dwj* A_0, boost.mpl.void_* A_1, boost.spirit.unused_type* A_2) {
    return b;
  }

  /// <summary>
  /// Destroys the crg payload in place without freeing the object itself; avdq and avdr do the same
  /// for crh and cri.
  /// </summary>
  internal static unsafe void avdp(boost.crg* a) {
    avek(*((int*)a));
  }

  internal static unsafe void avdq(boost.crh* a) {
    avel(*((std.cwu**)a));
  }

  internal static unsafe void avdr(boost.cri* a) {
    avem(*((std.cwv**)a));
  }

  /// <summary>
  /// Reads the cno pointer held 4 bytes into the expression, its second word.
  /// </summary>
  internal static unsafe boost.spirit.qi.cno* avdu(boost.proto.exprns_.dwj* e) {
    return *((boost.spirit.qi.cno**)((byte*)e + 4));
  }

  /// <summary>
  /// Reads the cko pointer from the expression's first word.
  /// </summary>
  internal static unsafe boost.proto.exprns_.cko* avdv(boost.proto.exprns_.dwj* e) {
    return *((boost.proto.exprns_.cko**)e);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool avea(boost.detail.function.function_buffer* function_obj_ptr, boost.spirit.classic.cvk* a0, boost.spirit.classic.cvk* a1, boost.spirit.dxz* a2, boost.spirit.qi.cvm* a3) {
    // The stored functor fits in the first 4 bytes of the function buffer and is read as an int.
    // The attribute pointer comes from the first word of the context, and everything is handed to
    // avfh.
    int functor = *((int*)function_obj_ptr);
    Mivetix.AST.ContinueStatement* attribute = *((Mivetix.AST.ContinueStatement**)a2);
    boost.mpl.gy tag = new boost.mpl.gy();
    return avfh(functor, a0, a1, a2, a3, attribute, tag);
  }

  internal static unsafe boost.proto.exprns_.cko* avee(boost.proto.exprns_.dwj* e) {
    return *((boost.proto.exprns_.cko**)e);
  }

  internal static unsafe boost.spirit.qi.cno* avef(boost.proto.exprns_.dwj* e) {
    return *((boost.spirit.qi.cno**)((byte*)e + 4));
  }

  /// <summary>
  /// Forwards to the aveh overload taking a gy tag; the function_obj_tag argument is dropped.
  /// </summary>
  internal static unsafe void aveh(boost.detail.function.function_buffer* in_buffer, boost.detail.function.function_buffer* out_buffer, boost.detail.function.functor_manager_operation_type op, boost.detail.function.function_obj_tag __unnamed003) {
    boost.mpl.gy tag = new boost.mpl.gy();
    aveh(in_buffer, out_buffer, op, tag);
  }

  /// <summary>
  /// Builds from a bare element sequence instead of a whole dwv, again through avcc.
  /// </summary>
  internal static unsafe boost.spirit.qi.dwv* avbz(boost.spirit.qi.dwv* a, boost.fusion.dwz* elements) {
    avcc(((boost.fusion.dwz*)a), elements);
    return a;
  }

  internal static unsafe boost.proto.exprns_.dwj* avei(boost.proto.exprns_.dwj* a) {
    return a;
  }

  internal static unsafe boost.spirit.qi.dwx* avca(boost.spirit.qi.dwx* a, boost.fusion.dwz* elements_) {
    avcc(((boost.fusion.dwz*)a), elements_);
    return a;
  }

  /// <summary>
  /// A null pointer is skipped, so an empty alternative is released without error. Otherwise aveu
  /// runs on the object before its 104-byte block is freed, so the object is never read after
  /// release.
  /// </summary>
  internal static unsafe void avel(std.cwu* x) {
    if (x != null) {
      aveu(x);
      delete(((void*)x), 104);
    }
  }

  /// <summary>
  /// Same as avel for cwv: avew runs first, then the 8-byte block is freed; null does nothing.
  /// </summary>
  internal static unsafe void avem(std.cwv* x) {
    if (x != null) {
      avew(x);
      delete(((void*)x), 8);
    }
  }

  internal static unsafe boost.spirit.dxz* aveo(boost.spirit.dxz* t) {
    return t;
  }

  /// <summary>
  /// The attribute pointer is read from the first word of the context. a is passed to avfh as a dwx
  /// even though it is declared dww.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool avep(boost.spirit.qi.detail.dww* a, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.dxz* context, boost.spirit.qi.cvm* skipper) {
    Mivetix.AST.ContinueStatement* attribute = *((Mivetix.AST.ContinueStatement**)context);
    boost.mpl.gy tag = new boost.mpl.gy();
    return avfh(((boost.spirit.qi.dwx*)a), first, last, context, skipper, attribute, tag);
  }

  /// <summary>
  /// Runs aveu, then frees the 104-byte block only when bit 0 of the flags is set. The pointer is
  /// returned either way.
  /// </summary>
  internal static unsafe void* aver(std.cwu* a, uint A_0) {
    aveu(a);
    if ((A_0 & 1) != 0) {
      delete(((void*)a), 104);
    }
    return ((void*)a);
  }

  /// <summary>
  /// Same as aver for cwv with an 8-byte block.
  /// </summary>
  internal static unsafe void* aves(std.cwv* a, uint A_0) {
    avew(a);
    if ((A_0 & 1) != 0) {
      delete(((void*)a), 8);
    }
    return ((void*)a);
  }

  internal static unsafe void avev(std.cwv* a) {
    avew(a);
  }

  internal static unsafe std.cyf* avex(std.cwv* a) {
    return ((std.cyf*)a);
  }

  internal static unsafe std.cyf* avey(std.cyg* a) {
    return ((std.cyf*)a);
  }

  internal static unsafe Mivetix.AST.ContinueStatement* avez(boost.fusion.dyg* seq) {
    return *((Mivetix.AST.ContinueStatement**)seq);
  }

  /// <summary>
  /// Same call into avfh as avep, but the attribute is supplied by the caller instead of read from
  /// the context.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool avfa(boost.spirit.qi.dwx* a, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.dxz* context, boost.spirit.qi.cvm* skipper, Mivetix.AST.ContinueStatement* attr_) {
    boost.mpl.gy tag = new boost.mpl.gy();
    return avfh(a, first, last, context, skipper, attr_, tag);
  }

  /// <summary>
  /// Frees a 60-byte node; the allocator argument is not used.
  /// </summary>
  internal static unsafe void avfc(std.cyf* _Al, std.cyn* _Ptr) {
    delete(((void*)_Ptr), 60);
  }

  internal static unsafe boost.spirit.qi.detail.dww* avfe(boost.spirit.qi.detail.dww* v) {
    return v;
  }

  internal static unsafe Mivetix.AST.ContinueStatement* avfg(boost.fusion.dyg* seq) {
    return *((Mivetix.AST.ContinueStatement**)seq);
  }

  /// <summary>
  /// Does nothing with the node pointer.
  /// </summary>
  internal static unsafe void avfj(std.cyn** _Obj) {
  }

  internal static unsafe boost.spirit.qi.detail.dww* avfk(boost.detail.dyh* a) {
    return *((boost.spirit.qi.detail.dww**)a);
  }

  /// <summary>
  /// Stores the dww pointer in the holder's first word.
  /// </summary>
  internal static unsafe boost.detail.dyh* avfl(boost.detail.dyh* a, boost.spirit.qi.detail.dww* v) {
    *((boost.spirit.qi.detail.dww**)a) = v;
    return a;
  }

  internal static unsafe boost.spirit.qi.detail.dww* avfm(boost.spirit.qi.detail.dww* v, int __unnamed001) {
    return v;
  }

  internal static unsafe Mivetix.AST.ContinueStatement* avfn(boost.fusion.dyg* s) {
    return *((Mivetix.AST.ContinueStatement**)s);
  }

  /// <summary>
  /// Packs parse state into the holder: first at 0, last at 4, context at 8 and skipper at 12. It
  /// also sets the byte at 16 to 1. avft fills the same layout.
  /// </summary>
  internal static unsafe boost.spirit.qi.detail.dvq* avfo(boost.spirit.qi.detail.dvq* a, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.dxz* context, boost.spirit.qi.cvm* skipper) {
    *((boost.spirit.classic.cvk**)a) = first;
    *((boost.spirit.classic.cvk**)((byte*)a + 4)) = last;
    *((boost.spirit.dxz**)((byte*)a + 8)) = context;
    *((boost.spirit.qi.cvm**)((byte*)a + 12)) = skipper;
    *((sbyte*)a + 16) = 1;
    return a;
  }

  internal static unsafe boost.spirit.info* avfq(boost.spirit.info* _Val) {
    return _Val;
  }

  /// <summary>
  /// The mr argument only picks the overload; the statement pointer is read from offset 0 as in
  /// avez and avfn.
  /// </summary>
  internal static unsafe Mivetix.AST.ContinueStatement* avfs(boost.fusion.dyg* s, boost.mpl.mr __unnamed001) {
    return *((Mivetix.AST.ContinueStatement**)s);
  }

  internal static unsafe boost.spirit.qi.detail.dvq* avft(boost.spirit.qi.detail.dvq* a, boost.spirit.classic.cvk* first_, boost.spirit.classic.cvk* last_, boost.spirit.dxz* context_, boost.spirit.qi.cvm* skipper_) {
    *((boost.spirit.classic.cvk**)a) = first_;
    *((boost.spirit.classic.cvk**)((byte*)a + 4)) = last_;
    *((boost.spirit.dxz**)((byte*)a + 8)) = context_;
    *((boost.spirit.qi.cvm**)((byte*)a + 12)) = skipper_;
    *((sbyte*)a + 16) = 1;
    return a;
  }

  internal static unsafe boost.fusion.dyl* avfu(boost.fusion.dyl* a, boost.fusion.dwz* seq) {
    *((boost.fusion.dwz**)a) = seq;
    return a;
  }

  internal static unsafe boost.fusion.dym* avfv(boost.fusion.dym* a, Mivetix.AST.ContinueStatement* seq) {
    *((Mivetix.AST.ContinueStatement**)a) = seq;
    return a;
  }

  /// <summary>
  /// Leaves the holder untouched; seq is not stored. avga behaves the same.
  /// </summary>
  internal static unsafe boost.fusion.ceq* avfw(boost.fusion.ceq* a, boost.fusion.dwz* seq) {
    return a;
  }

  internal static unsafe boost.fusion.dyr* avfx(boost.fusion.dyr* a, Mivetix.AST.ContinueStatement* seq) {
    *((Mivetix.AST.ContinueStatement**)a) = seq;
    return a;
  }

  internal static unsafe boost.fusion.dyr* avfz(boost.fusion.dyr* a, Mivetix.AST.ContinueStatement* seq) {
    *((Mivetix.AST.ContinueStatement**)a) = seq;
    return a;
  }

  internal static unsafe boost.fusion.ceq* avga(boost.fusion.ceq* a, boost.fusion.dwz* A_0) {
    return a;
  }

  internal static unsafe boost.fusion.dym* avgb(boost.fusion.dym* a, Mivetix.AST.ContinueStatement* seq) {
    *((Mivetix.AST.ContinueStatement**)a) = seq;
    return a;
  }

  internal static unsafe boost.fusion.dyl* avgc(boost.fusion.dyl* a, boost.fusion.dwz* t) {
    *((boost.fusion.dwz**)a) = t;
    return a;
  }

  /// <summary>
  /// Stores the statement pointer; the int argument is ignored, as in auwh.
  /// </summary>
  internal static unsafe boost.fusion.dyr* avgd(boost.fusion.dyr* a, Mivetix.AST.ContinueStatement* in_seq, int __unnamed001) {
    *((Mivetix.AST.ContinueStatement**)a) = in_seq;
    return a;
  }

  internal static unsafe boost.fusion.dym* avge(boost.fusion.dym* a, Mivetix.AST.ContinueStatement* in_seq, int __unnamed001) {
    *((Mivetix.AST.ContinueStatement**)a) = in_seq;
    return a;
  }

  internal static unsafe boost.fusion.dyl* avgf(boost.fusion.dyl* a, boost.fusion.dwz* in_cons) {
    *((boost.fusion.dwz**)a) = in_cons;
    return a;
  }

  internal static unsafe boost.spirit.unused_type* avgg(boost.spirit.unused_type* a, boost.fusion.dym* i) {
    return a;
  }

  internal static unsafe boost.spirit.qi.cle* avgh(boost.fusion.dza* i) {
    return *((boost.spirit.qi.cle**)i);
  }

  /// <summary>
  /// Stores the address held in i plus 28, as an int. For a held value of 0x1000 it stores 0x101C.
  /// avgo does the same.
  /// </summary>
  internal static unsafe boost.fusion.dzb* avgj(boost.fusion.dzb* a, boost.fusion.dyl* i) {
    *((int*)a) = *((int*)i) + 28;
    return a;
  }

  /// <summary>
  /// Reads the int pointer held in first2 and the cvh pointer held in first1, then returns whether
  /// avhc accepts them with f. The two last iterators are not read.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool avgl(boost.fusion.dzb* first1, boost.fusion.dym* first2, boost.fusion.ceq* last1, boost.fusion.dyr* last2, boost.spirit.qi.detail.dvq* f, boost.mpl.gy __unnamed005) {
    boost.spirit.qi.cvh* ident;
    int* value = *((int**)first2);
    ident = *((boost.spirit.qi.cvh**)first1);
    int cond;
    if (avhc(f, ident, value)) {
      cond = 1;
    } else {
      cond = 0;
    }
    return cond != 0;
  }

  internal static unsafe boost.fusion.dzb* avgo(boost.fusion.dzb* a, boost.fusion.dyl* i) {
    *((int*)a) = *((int*)i) + 28;
    return a;
  }

  internal static unsafe boost.fusion.dyl* avgp(boost.fusion.dza* a) {
    return ((boost.fusion.dyl*)a);
  }

  /// <summary>
  /// Stores the cons pointer in the holder's first word.
  /// </summary>
  internal static unsafe boost.fusion.dzb* avgr(boost.fusion.dzb* a, boost.fusion.cww* in_cons) {
    *((boost.fusion.cww**)a) = in_cons;
    return a;
  }

  internal static unsafe boost.spirit.unused_type* avgt(boost.spirit.unused_type* a, boost.fusion.dym* i) {
    return a;
  }

  internal static unsafe boost.spirit.qi.cle* avgu(boost.fusion.dyl* i) {
    return *((boost.spirit.qi.cle**)i);
  }

  /// <summary>
  /// Takes an iterator and a clear mode and changes nothing.
  /// </summary>
  internal static unsafe void avgv(boost.spirit.classic.cvk* A_0, boost.spirit.traits.clear_mode A_1) {
  }

  /// <summary>
  /// The first word of a is the cvh pointer. From offset 4 onward, a is passed to avht as a clr
  /// sequence along with the parse arguments.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool avgw(boost.spirit.qi.cle* a, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.dxz* context, boost.spirit.qi.cvm* skipper, boost.spirit.unused_type* attr_) {
    return avht(*((boost.spirit.qi.cvh**)a), first, last, context, skipper, attr_, ((boost.fusion.clr*)((byte*)a + 4)));
  }

  internal static unsafe int* avha(boost.fusion.dym* i) {
    return *((int**)i);
  }

  internal static unsafe boost.spirit.qi.cvh* avhb(boost.fusion.dzj* i) {
    return *((boost.spirit.qi.cvh**)i);
  }

  internal static unsafe boost.fusion.ceq* avhd(boost.fusion.ceq* a, boost.fusion.dzb* i) {
    return a;
  }

  /// <summary>
  /// Copies the held pointer as a 4-byte int from a dym holder into a dyr holder.
  /// </summary>
  internal static unsafe boost.fusion.dyr* avhe(boost.fusion.dyr* a, boost.fusion.dym* i) {
    *((int*)a) = *((int*)i);
    return a;
  }

  /// <summary>
  /// Returns false for any arguments.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool avhf(boost.fusion.ceq* A_0, boost.fusion.dyr* A_1, boost.fusion.ceq* A_2, boost.fusion.dyr* A_3, boost.spirit.qi.detail.dvq* A_4, boost.mpl.hb A_5) {
    return false;
  }

  /// <summary>
  /// Uses the same discriminator mapping as avaj, but dispatches to avih with a copy_into visitor.
  /// The payload again starts at offset 4.
  /// </summary>
  internal static unsafe void avhg(boost.ced* a, boost.detail.variant.copy_into* visitor) {
    int internal_which = *((int*)a);
    int logical_which;
    if (internal_which < 0 ? true : false) {
      logical_which = -1 - internal_which;
    } else {
      logical_which = internal_which;
    }
    boost.ced.has_fallback_type_ no_backup_flag = new boost.ced.has_fallback_type_();
    boost.mpl.gy tag = new boost.mpl.gy();
    avih(internal_which, logical_which, visitor, ((void*)((byte*)a + 4)), tag, no_backup_flag, 0, 0);
  }

  internal static unsafe boost.fusion.ceq* avhq(boost.fusion.ceq* a, boost.fusion.dzb* i) {
    return a;
  }

  /// <summary>
  /// Reinterprets the dzj holder as dzb; avhb reads the same first word as a cvh pointer.
  /// </summary>
  internal static unsafe boost.fusion.dzb* avhr(boost.fusion.dzj* a) {
    return ((boost.fusion.dzb*)a);
  }
}
