/*
 * Small pointer-level helpers around Boost.Spirit Qi and Boost.Proto objects. Most methods do one
 * of three things: build a tiny object by writing a pointer or a zero into its first word, read
 * the child pointers at offsets 0 and 4 of two-child expression nodes, or pass an argument
 * straight through. The parse wrappers take the stored parser or attribute out of a function
 * buffer or context and forward the iterators, skipper and attribute to other routines, returning
 * their bool. One group handles a buffer of 8-byte elements: bhlt computes the grown capacity,
 * bhlx allocates it, and bhpa, bhoy and bhoz keep a start and end pointer over a range of
 * elements. The offsets used throughout assume 4-byte pointers.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

internal partial class Module1 {
  internal static unsafe void bhhe(boost.eyn* a)
  {
    bhhj(a);
  }

  internal static unsafe void bhhf(boost.fnm* a)
  {
    bhhn(a);
  }

  internal static unsafe void bhhh(boost.qqb* a)
  {
    bhhr(a);
  }

  /// <summary>
  /// Takes a buffer and two element pointers but has an empty body, so calling it changes neither
  /// the range nor its contents.
  /// </summary>
  internal static unsafe void bhhi(std.bhb* a, boost.bkm* A_0, boost.bkm* A_1)
  {
  }

  internal static unsafe void bhhk(boost.spirit.qi.ecw* a, std.hv* str)
  {
    // The string member starts 4 bytes into the object, after a 4-byte leading field. bhho and
    // bhhs use the same offset for their object types, so all three pass alcx the member at the
    // same relative position.
    alcx((std.hv*)((nint)a + 4), str);
  }

  internal static unsafe void bhho(boost.spirit.qi.ece* a, std.hv* str)
  {
    alcx((std.hv*)((nint)a + 4), str);
  }

  internal static unsafe void bhhs(boost.spirit.qi.qpw* a, std.hv* str)
  {
    alcx((std.hv*)((nint)a + 4), str);
  }

  /// <summary>
  /// Construction here only zeroes the first 4-byte word and returns the same pointer, so callers
  /// can chain it. bhib, bhie, bhik, bhim and bhio follow the same zero-the-first-word pattern.
  /// </summary>
  internal static unsafe boost.qpy* bhhy(boost.qpy* a)
  {
    *(int*)a = 0;
    return a;
  }

  /// <summary>
  /// Stores the subject pointer in the first slot. The subject is referenced, not copied, so it
  /// must outlive the returned object; bhid, bhii, bhil, bhin and bhip do the same.
  /// </summary>
  internal static unsafe boost.spirit.qi.epy* bhia(boost.spirit.qi.epy* a, boost.spirit.qi.ecw* subject)
  {
    *(boost.spirit.qi.ecw**)a = subject;
    return a;
  }

  internal static unsafe boost.qqa* bhib(boost.qqa* a)
  {
    *(int*)a = 0;
    return a;
  }

  internal static unsafe boost.spirit.qi.ere* bhid(boost.spirit.qi.ere* a, boost.spirit.qi.ece* subject)
  {
    *(boost.spirit.qi.ece**)a = subject;
    return a;
  }

  internal static unsafe boost.qpz* bhie(boost.qpz* a)
  {
    *(int*)a = 0;
    return a;
  }

  internal static unsafe boost.detail.function.qqc* bhif(boost.qqb* a)
  {
    // Clears bit 0 of the stored word before treating it as a pointer, so whatever is kept in the
    // lowest bit never reaches the address. For example, a stored 0x1001 yields 0x1000, which
    // requires the target to be at least 2-byte aligned.
    return (boost.detail.function.qqc*)(*(int*)a & -2);
  }

  internal static unsafe boost.spirit.qi.qqk* bhii(boost.spirit.qi.qqk* a, boost.spirit.qi.qpw* subject)
  {
    *(boost.spirit.qi.qpw**)a = subject;
    return a;
  }

  [SpecialName]
  internal static unsafe boost.qpy* bhhy(boost.qpy* a, boost.qpy* f)
  {
    *(int*)a = 0;
    // The first word is zeroed before bhir runs, so that routine sees a zero word in the target
    // rather than whatever the memory held. The two-argument bhik also uses bhir; btas, btat and
    // the two-argument bhie and bhio do the same with bhmy or bhmz.
    bhir((boost.eyn*)a, (boost.eyn*)f);
    return a;
  }

  internal static unsafe boost.eyn* bhik(boost.eyn* a)
  {
    *(int*)a = 0;
    return a;
  }

  internal static unsafe boost.eyf* bhil(boost.eyf* a, boost.spirit.qi.ecw* t)
  {
    *(boost.spirit.qi.ecw**)a = t;
    return a;
  }

  internal static unsafe boost.fnm* bhim(boost.fnm* a)
  {
    *(int*)a = 0;
    return a;
  }

  internal static unsafe boost.fnk* bhin(boost.fnk* a, boost.spirit.qi.ece* t)
  {
    *(boost.spirit.qi.ece**)a = t;
    return a;
  }

  internal static unsafe boost.qqb* bhio(boost.qqb* a)
  {
    *(int*)a = 0;
    return a;
  }

  internal static unsafe boost.qql* bhip(boost.qql* a, boost.spirit.qi.qpw* t)
  {
    *(boost.spirit.qi.qpw**)a = t;
    return a;
  }

  [SpecialName]
  internal static unsafe boost.eyn* bhik(boost.eyn* a, boost.eyn* f)
  {
    *(int*)a = 0;
    bhir(a, f);
    return a;
  }

  internal static unsafe boost.bkm* bhiv(boost.bkm* _Arg)
  {
    // Returns its argument unchanged, with no copy. bhiw, bhkg, bhkh, bhki and the many one-line
    // functions below that return e, t, v, val or value likewise just pass the pointer through.
    return _Arg;
  }

  internal static unsafe boost.bkm* bhiw(boost.bkm* _Arg)
  {
    return _Arg;
  }

  internal static unsafe boost.spirit.qi.ecw* bhje(boost.spirit.qi.ecw* a, boost.proto.exprns_.qqq* expr)
  {
    boost.mpl.hb b;
    // b gets no value here and is passed by value to bhnd along with a and expr. The result is a
    // itself, which is why a is returned; bhjh, bhjj, bhjn and bhjs follow the same shape.
    bhnd(a, expr, b);
    return a;
  }

  internal static unsafe boost.spirit.qi.ece* bhjh(boost.spirit.qi.ece* r, boost.proto.exprns_.qqs* expr)
  {
    boost.mpl.hb a;
    bhne(r, expr, a);
    return r;
  }

  internal static unsafe boost.spirit.qi.ecw* bhjj(boost.spirit.qi.ecw* a, boost.proto.exprns_.qqu* expr)
  {
    boost.mpl.hb b;
    bhnf(a, expr, b);
    return a;
  }

  internal static unsafe boost.spirit.qi.qpw* bhjn(boost.spirit.qi.qpw* r, boost.proto.exprns_.qqx* expr)
  {
    boost.mpl.hb a;
    bhng(r, expr, a);
    return r;
  }

  internal static unsafe boost.spirit.qi.ecw* bhjs(boost.spirit.qi.ecw* a, boost.proto.exprns_.qrb* expr)
  {
    boost.mpl.hb b;
    bhnh(a, expr, b);
    return a;
  }

  internal static unsafe boost.spirit.qi.ecw* bhkg(boost.spirit.qi.ecw* v)
  {
    return v;
  }

  internal static unsafe boost.spirit.qi.ece* bhkh(boost.spirit.qi.ece* v)
  {
    return v;
  }

  internal static unsafe boost.spirit.qi.qpw* bhki(boost.spirit.qi.qpw* v)
  {
    return v;
  }

  internal static unsafe void bhkj(boost.spirit.qi.qrj* a)
  {
    // Reinterprets the argument as the other type and runs bhhr on it, the routine that bhhh and
    // bhvs also call. Both types must therefore share a layout as far as bhhr reads.
    bhhr((boost.qqb*)a);
  }

  internal static unsafe boost.spirit.qi.qpw* bhkl(boost.detail.qrk* a)
  {
    // Reads back the pointer that bhkm stores in the first slot. bhko/bhkp and bhkr/bhks form the
    // same getter/setter pairs for their element types.
    return *(boost.spirit.qi.qpw**)a;
  }

  internal static unsafe boost.detail.qrk* bhkm(boost.detail.qrk* a, boost.spirit.qi.qpw* v)
  {
    *(boost.spirit.qi.qpw**)a = v;
    return a;
  }

  internal static unsafe boost.spirit.qi.qpw* bhkn(boost.spirit.qi.qpw* v, int __unnamed001)
  {
    // The int argument is ignored and v comes back unchanged, as in bhkq and bhkt.
    return v;
  }

  internal static unsafe boost.spirit.qi.ece* bhko(boost.detail.qrm* a)
  {
    return *(boost.spirit.qi.ece**)a;
  }

  internal static unsafe boost.detail.qrm* bhkp(boost.detail.qrm* a, boost.spirit.qi.ece* v)
  {
    *(boost.spirit.qi.ece**)a = v;
    return a;
  }

  internal static unsafe boost.spirit.qi.ece* bhkq(boost.spirit.qi.ece* v, int __unnamed001)
  {
    return v;
  }

  internal static unsafe boost.spirit.qi.ecw* bhkr(boost.detail.qro* a)
  {
    return *(boost.spirit.qi.ecw**)a;
  }

  internal static unsafe boost.detail.qro* bhks(boost.detail.qro* a, boost.spirit.qi.ecw* v)
  {
    *(boost.spirit.qi.ecw**)a = v;
    return a;
  }

  internal static unsafe boost.spirit.qi.ecw* bhkt(boost.spirit.qi.ecw* v, int __unnamed001)
  {
    return v;
  }

  internal static unsafe uint bhlt(std.bhb* a, uint _Newsize)
  {
    // Capacity is the byte distance from the pointer at offset 0 to the one at offset 8, shifted
    // right by 3 for 8-byte elements. For example, pointers 0x1000 and 0x1050 are 80 bytes apart,
    // which gives 10 elements.
    uint _Oldcapacity = (uint)(*(int*)((nint)a + 8) - *(int*)a) >> 3;
    const uint _Mx = 536870911;
    // Growth is 1.5 times the old capacity. If old plus half of old would exceed the maximum, the
    // maximum is returned instead; the test is written as old > max - old/2 so the comparison
    // itself cannot wrap.
    if (_Oldcapacity > (_Mx - (_Oldcapacity >> 1)))
    {
      return _Mx;
    }
    else
    {
      uint _Masked_growth = _Oldcapacity + (_Oldcapacity >> 1);
      // Example: an old capacity of 10 grows to 15, so a request for 12 returns 15 and a request
      // for 20 returns 20. In this branch the result is never below _Newsize.
      return (_Masked_growth < _Newsize) ? _Newsize : _Masked_growth;
    }
  }

  internal static unsafe void bhlu(std.bhb* a, boost.bkm* _First, boost.bkm* _Last, boost.bkm* _Dest)
  {
    // bhlu, bhlv and bhmv all pass the range and destination to bhoj, with the buffer
    // reinterpreted as its allocator type. bhlv returns bhoj's result; the other two drop it, and
    // bhmv ignores its tag argument.
    bhoj(_First, _Last, _Dest, (std.bkl*)a);
  }

  internal static unsafe boost.bkm* bhlv(std.bhb* a, boost.bkm* _First, boost.bkm* _Last, boost.bkm* _Dest)
  {
    return bhoj(_First, _Last, _Dest, (std.bkl*)a);
  }

  internal static unsafe uint bhlw(std.bhb* a)
  {
    // Reports the same maximum element count that bhlx enforces and that bhlt caps growth at; bhmx
    // returns the same value.
    uint _Max = 536870911;
    return _Max;
  }

  internal static unsafe boost.bkm* bhlx(std.bkl* a, uint _Count)
  {
    // Counts above the maximum go to ajhi before the byte size is computed. Since 536870911 * 8 =
    // 4294967288 still fits in a uint, the multiply below cannot wrap for any count at or below
    // the limit.
    if (_Count > 536870911)
    {
      ajhi();
    }
    uint _Size = _Count * 8;
    void* _Ptr;
    // Requests of 4096 bytes or more go to ajqv, smaller non-zero ones go to @new, and a zero
    // count yields null without allocating. For example, 600 elements make 4800 bytes and take
    // ajqv, while 3 elements make 24 bytes and take @new.
    if (_Size >= 4096)
    {
      _Ptr = ajqv(_Size);
    }
    else if (_Size != 0)
    {
      _Ptr = @new(_Size);
    }
    else
    {
      _Ptr = null;
    }
    return (boost.bkm*)_Ptr;
  }

  internal static unsafe boost.qpz* btas(boost.qpz* a, boost.qpz* f)
  {
    *(int*)a = 0;
    bhmy((boost.qqb*)a, (boost.qqb*)f);
    return a;
  }

  [SpecialName]
  internal static unsafe boost.qpz* bhie(boost.qpz* a, boost.qpz* f)
  {
    *(int*)a = 0;
    bhmz((boost.qqb*)a, (boost.qqb*)f);
    return a;
  }

  internal static unsafe boost.proto.exprns_.qra* bhmg(boost.proto.domainns_.coo.qtx* a, boost.proto.exprns_.qra* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqz* bhmh(boost.proto.domainns_.coo.qtw* a, boost.proto.exprns_.qqz* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqy* bhmi(boost.proto.domainns_.coo.qtv* a, boost.proto.exprns_.qqy* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqw* bhmj(boost.proto.domainns_.coo.qts* a, boost.proto.exprns_.qqw* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqv* bhmk(boost.proto.domainns_.coo.qtr* a, boost.proto.exprns_.qqv* e)
  {
    return e;
  }

  internal static unsafe boost.spirit.cgy* bhml(boost.proto.domainns_.coo.qtq* a, boost.spirit.cgy* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqr* bhmm(boost.proto.domainns_.coo.qto* a, boost.proto.exprns_.qqr* e)
  {
    return e;
  }

  internal static unsafe Mivetix.qqt* bhmn(boost.proto.domainns_.coo.qtn* a, Mivetix.qqt* e)
  {
    return e;
  }

  internal static unsafe boost.spirit.qi.ecw* bhmo(boost.proto.domainns_.coo.qtm* a, boost.spirit.qi.ecw* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqp* bhmp(boost.proto.domainns_.coo.qtl* a, boost.proto.exprns_.qqp* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqo* bhmq(boost.proto.domainns_.coo.qtk* a, boost.proto.exprns_.qqo* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqn* bhmr(boost.proto.domainns_.coo.qtj* a, boost.proto.exprns_.qqn* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqm* bhms(boost.proto.domainns_.coo.qti* a, boost.proto.exprns_.qqm* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.dop* bhmt(boost.proto.domainns_.coo.qth* a, boost.proto.exprns_.dop* e)
  {
    return e;
  }

  internal static unsafe boost.spirit.cfl* bhmu(boost.proto.domainns_.coo.qtg* a, boost.spirit.cfl* e)
  {
    return e;
  }

  internal static unsafe std.bkl* bssu(std.bhb* a)
  {
    // Returns the buffer pointer itself as the allocator pointer, so the allocator is taken to sit
    // at offset 0 of the buffer; bstg does the same for its type.
    return (std.bkl*)a;
  }

  internal static unsafe void bhmv(std.bhb* a, boost.bkm* _First, boost.bkm* _Last, boost.bkm* _Dest, std.gw __unnamed003)
  {
    bhoj(_First, _Last, _Dest, (std.bkl*)a);
  }

  internal static unsafe uint bhmw(std.bhb* a)
  {
    // Counts the elements in the same span bhlt measures: the bytes between the pointers at
    // offsets 0 and 8, divided by 8.
    return (uint)(*(int*)((nint)a + 8) - *(int*)a) >> 3;
  }

  internal static unsafe uint bhmx(std.bkl* A_0)
  {
    uint _Max = 536870911;
    return _Max;
  }

  internal static unsafe boost.qqb* btat(boost.qqb* a, boost.qqb* f)
  {
    *(int*)a = 0;
    bhmy(a, f);
    return a;
  }

  [SpecialName]
  internal static unsafe boost.qqb* bhio(boost.qqb* a, boost.qqb* f)
  {
    *(int*)a = 0;
    bhmz(a, f);
    return a;
  }

  internal static unsafe std.bkl* bstg(std.blv* a)
  {
    return (std.bkl*)a;
  }

  internal static unsafe void* bhnc(boost.bkm* _It)
  {
    return (void*)_It;
  }

  internal static unsafe boost.proto.exprns_.qrb* bhnu(boost.proto.default_generator* a, boost.proto.exprns_.qrb* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qra* bhnv(boost.proto.default_generator* a, boost.proto.exprns_.qra* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqz* bhnw(boost.proto.default_generator* a, boost.proto.exprns_.qqz* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqy* bhnx(boost.proto.default_generator* a, boost.proto.exprns_.qqy* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqx* bhny(boost.proto.default_generator* a, boost.proto.exprns_.qqx* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqw* bhnz(boost.proto.default_generator* a, boost.proto.exprns_.qqw* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqv* bhoa(boost.proto.default_generator* a, boost.proto.exprns_.qqv* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqu* bhob(boost.proto.default_generator* a, boost.proto.exprns_.qqu* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqs* bhoc(boost.proto.default_generator* a, boost.proto.exprns_.qqs* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqr* bhod(boost.proto.default_generator* a, boost.proto.exprns_.qqr* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqq* bhoe(boost.proto.default_generator* a, boost.proto.exprns_.qqq* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqp* bhof(boost.proto.default_generator* a, boost.proto.exprns_.qqp* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqo* bhog(boost.proto.default_generator* a, boost.proto.exprns_.qqo* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqn* bhoh(boost.proto.default_generator* a, boost.proto.exprns_.qqn* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qqm* bhoi(boost.proto.default_generator* a, boost.proto.exprns_.qqm* e)
  {
    return e;
  }

  internal static unsafe boost.bkm* bhok(boost.bkm** _It)
  {
    // Dereferences one level and returns the element pointer held at *_It.
    boost.bkm* obj = (boost.bkm*)(*_It);
    return obj;
  }

  internal static unsafe boost.proto.exprns_.qvy* bhol(boost.proto.exprns_.qvy* a, std.ja* a0)
  {
    *(std.ja**)a = a0;
    return a;
  }

  internal static unsafe boost.bkm* bhoy(std.qwn* a)
  {
    // Moves the start (offset 0) up to the current end (offset 4) and returns that end. The range
    // is then empty, so a later bhoz visits nothing.
    boost.bkm* result = *(boost.bkm**)((nint)a + 4);
    *(boost.bkm**)a = result;
    return result;
  }

  internal static unsafe void bhoz(std.qwn* a)
  {
    // Walks from the start (offset 0) to the end (offset 4) in 8-byte steps. For each element, the
    // uint in its second 4-byte word goes to ajiz when it is nonzero; for example, elements whose
    // second words are 0 and 0x20 send only 0x20.
    boost.bkm* _Ptr = *(boost.bkm**)((nint)a + 4);
    boost.bkm* _Firstch = *(boost.bkm**)a;
    for (; _Firstch != _Ptr; _Firstch = (boost.bkm*)((nint)_Firstch + 8))
    {
      uint _Rep = *(uint*)((nint)_Firstch + 4);
      if (_Rep != 0)
      {
        ajiz(_Rep);
      }
    }
  }

  /// <summary>
  /// Start and end both begin at _Dest, so the range is empty until the end pointer advances. The
  /// allocator pointer is kept at offset 8.
  /// </summary>
  internal static unsafe std.qwn* bhpa(std.qwn* a, boost.bkm* _Dest, std.bkl* _Al_)
  {
    *(boost.bkm**)a = _Dest;
    *(boost.bkm**)((nint)a + 4) = _Dest;
    *(std.bkl**)((nint)a + 8) = _Al_;
    return a;
  }

  internal static unsafe boost.spirit.qws* bhpf(boost.spirit.qws* a, Mivetix.AST.ScriptTree* attribute)
  {
    *(Mivetix.AST.ScriptTree**)a = attribute;
    return a;
  }

  internal static unsafe boost.fusion.qyf* bhpt(boost.fusion.qyf* a, Mivetix.AST.ScriptTree* in_car, boost.fusion.nil_* in_cdr)
  {
    *(Mivetix.AST.ScriptTree**)a = in_car;
    return a;
  }

  internal static unsafe boost.proto.exprns_.qvy* bhpu(boost.proto.@_.qzg* a, boost.proto.exprns_.qvy* e, int* __unnamed001, boost.proto.envns_.empty_env* __unnamed002)
  {
    // Returns e unchanged and reads neither the state nor the environment, as do the other
    // functions with this four-parameter shape.
    return e;
  }

  internal static unsafe boost.proto.exprns_.qux* bhpv(boost.proto.@_.qzf* a, boost.proto.exprns_.qux* e, int* __unnamed001, boost.proto.envns_.empty_env* __unnamed002)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.quw* bhpw(boost.proto.@_.qze* a, boost.proto.exprns_.quw* e, int* __unnamed001, boost.proto.envns_.empty_env* __unnamed002)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.quv* bhpx(boost.proto.@_.qzd* a, boost.proto.exprns_.quv* e, int* __unnamed001, boost.proto.envns_.empty_env* __unnamed002)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qut* bhqa(boost.proto.@_.qzc* a, boost.proto.exprns_.qut* e, int* __unnamed001, boost.proto.envns_.empty_env* __unnamed002)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qus* bhqb(boost.proto.@_.qzb* a, boost.proto.exprns_.qus* e, int* __unnamed001, boost.proto.envns_.empty_env* __unnamed002)
  {
    return e;
  }

  [SpecialName]
  internal static unsafe boost.fusion.rad* bhqn(boost.fusion.rad* a, boost.fusion.rad* @rhs)
  {
    // Returns a without reading rhs, so the target keeps the contents it already had.
    return a;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bhqq(boost.spirit.qi.qqk* a, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.qws* context, boost.spirit.qi.cvm* skipper, Mivetix.AST.ScriptTree* attr_)
  {
    // Passes the parser stored at a by value, together with the iterators, context, skipper and
    // attribute, to bhtb and returns its bool unchanged. bhqv does the same through bhte.
    return bhtb(*a, first, last, context, skipper, attr_);
  }

  internal static unsafe boost.detail.sp_any_pointer* bhqs(boost.detail.sp_any_pointer* a, boost.bkm* A_0)
  {
    // A_0 is ignored and a is returned as the caller gave it; bhqt behaves the same.
    return a;
  }

  internal static unsafe boost.detail.sp_any_pointer* bhqt(boost.detail.sp_any_pointer* a, Mivetix.ScriptError* A_0)
  {
    return a;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bhqv(boost.spirit.qi.cvf* a, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.unused_type* context, boost.spirit.qi.cvm* skipper, boost.spirit.unused_type* attr_)
  {
    return bhte(*a, first, last, context, skipper, attr_);
  }

  internal static unsafe boost.spirit.qi.rae* bhqz(boost.spirit.qi.rae* a, boost.proto.exprns_.qqs* expr, boost.spirit.unused_type modifiers)
  {
    boost.mpl.hb a0;
    // a0 is passed by value with expr and modifiers. The parser is built into a, which is then
    // returned.
    bhtg(a, expr, modifiers, a0);
    return a;
  }

  internal static unsafe boost.proto.exprns_.qvy* bhrn(boost.proto.exprns_.qvy* a, std.ja* t, boost.proto.exprns_.qvy* __unnamed001, boost.proto.argsns_.rag* __unnamed002)
  {
    *(std.ja**)a = t;
    return a;
  }

  internal static unsafe boost.proto.exprns_.qvy* bhro(boost.proto.exprns_.qvy* t)
  {
    return t;
  }

  internal static unsafe boost.proto.exprns_.qux* bhrq(boost.proto.exprns_.qux* t)
  {
    return t;
  }

  internal static unsafe boost.proto.exprns_.quw* bhrs(boost.proto.exprns_.quw* t)
  {
    return t;
  }

  internal static unsafe boost.proto.exprns_.quv* bhru(boost.proto.exprns_.quv* t)
  {
    return t;
  }

  internal static unsafe boost.proto.exprns_.quu* bhrw(boost.proto.default_generator* a, boost.proto.exprns_.quu* e)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.qut* bhrx(boost.proto.exprns_.qut* t)
  {
    return t;
  }

  internal static unsafe boost.proto.exprns_.qus* bhrz(boost.proto.exprns_.qus* t)
  {
    return t;
  }

  internal static unsafe boost.proto.exprns_.qzo* bhsd(boost.proto.default_generator* a, boost.proto.exprns_.qzo* e)
  {
    return e;
  }

  internal static unsafe void* bhsg(boost.detail.rba* a)
  {
    // Returns null whatever it is given; bhsh also ignores its type_info and returns null.
    return null;
  }

  internal static unsafe void* bhsh(boost.detail.rba* a, type_info* A_0)
  {
    return null;
  }

  internal static unsafe boost.spirit.qi.qpw* bhso(boost.qql* a)
  {
    // Reads the subject pointer that bhip stores in the first slot.
    return *(boost.spirit.qi.qpw**)a;
  }

  internal static unsafe boost.proto.exprns_.raz* bhsr(boost.proto.@_.qzi* a, boost.proto.exprns_.raz* e, int* __unnamed001, boost.proto.envns_.empty_env* __unnamed002)
  {
    return e;
  }

  internal static unsafe boost.proto.exprns_.ray* bhss(boost.proto.@_.qzh* a, boost.proto.exprns_.ray* e, int* __unnamed001, boost.proto.envns_.empty_env* __unnamed002)
  {
    return e;
  }

  internal static unsafe boost.qqa* bhsw(boost.qqa* a, boost.spirit.qi.detail.qox f, int __unnamed001)
  {
    *(int*)a = 0;
    // The first word is zeroed before bhwj receives the object as the other type, with f passed by
    // value and the int ignored; bhtw does the same without the cast.
    bhwj((boost.fnm*)a, f);
    return a;
  }

  internal static unsafe boost.proto.exprns_.raz* bhtm(boost.proto.exprns_.raz* t)
  {
    return t;
  }

  internal static unsafe boost.proto.exprns_.ray* bhto(boost.proto.exprns_.ray* t)
  {
    return t;
  }

  internal static unsafe Mivetix.AST.ScriptTree* bhtq(Mivetix.AST.ScriptTree* val)
  {
    return val;
  }

  internal static unsafe boost.spirit.rbe* bhtr(boost.spirit.rbe* a, Mivetix.AST.ScriptTree* attribute)
  {
    *(Mivetix.AST.ScriptTree**)a = attribute;
    return a;
  }

  /// <summary>
  /// Has an empty body, as do bhud, bhue, bhun and bhuo, so no attribute is moved or changed by
  /// these calls.
  /// </summary>
  internal static unsafe void bhtu(boost.qqb.dummy* a)
  {
  }

  internal static unsafe boost.fnm* bhtw(boost.fnm* a, boost.spirit.qi.detail.qox f, int __unnamed001)
  {
    *(int*)a = 0;
    bhwj(a, f);
    return a;
  }

  internal static unsafe Mivetix.AST.ScriptTree* bhuc(Mivetix.AST.ScriptTree* value)
  {
    return value;
  }

  internal static unsafe void bhud(Mivetix.AST.ScriptTree* dest, Mivetix.AST.ScriptTree* attr)
  {
  }

  internal static unsafe void bhue(Mivetix.AST.ScriptTree* dest, Mivetix.AST.ScriptTree* __unnamed001)
  {
  }

  internal static unsafe void bhug(boost.spirit.unused_type* dest, std.hv* __unnamed001)
  {
    // Reads *dest, so dest must point to readable memory; the string argument is not read.
    boost.spirit.unused_type val = *dest;
  }

  internal static unsafe boost.spirit.rbe* bhum(boost.spirit.rbe* t)
  {
    return t;
  }

  internal static unsafe void bhun(Mivetix.AST.ScriptTree* A_0)
  {
  }

  internal static unsafe void bhuo(Mivetix.AST.ScriptTree* A_0, Mivetix.AST.ScriptTree* A_1)
  {
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bhup(boost.detail.function.function_buffer* function_obj_ptr, boost.spirit.classic.cvk* a0, boost.spirit.classic.cvk* a1, boost.spirit.rbe* a2, boost.spirit.qi.cvm* a3)
  {
    // The function buffer's first word holds a pointer to the stored parser object. That pointer
    // is dereferenced and passed with the four call arguments to bhvd.
    return bhvd(*(boost.spirit.qi.qwl**)function_obj_ptr, a0, a1, a2, a3);
  }

  internal static unsafe void bhuy(boost.detail.function.function_buffer* in_buffer, boost.detail.function.function_buffer* out_buffer, boost.detail.function.functor_manager_operation_type op, boost.detail.function.function_obj_tag __unnamed003)
  {
    boost.mpl.gy a0;
    // Passing a0, typed boost.mpl.gy rather than function_obj_tag, routes the call to another bhuy
    // overload; the incoming tag is dropped.
    bhuy(in_buffer, out_buffer, op, a0);
  }

  internal static unsafe boost.fusion.req* bhve(boost.fusion.req* a, boost.spirit.classic.cvk* arg0, boost.spirit.classic.cvk* arg1, boost.spirit.classic.cvk* arg2, boost.spirit.info* arg3)
  {
    *(boost.spirit.classic.cvk**)a = arg0;
    *(boost.spirit.classic.cvk**)((nint)a + 4) = arg1;
    *(boost.spirit.classic.cvk**)((nint)a + 8) = arg2;
    *(boost.spirit.info**)((nint)a + 12) = arg3;
    return a;
  }

  internal static unsafe boost.spirit.qi.detail.rer* bhvf(boost.spirit.qi.detail.rer* a, boost.spirit.classic.cvk* A_0)
  {
    // A_0 is not stored; a is returned untouched.
    return a;
  }

  internal static unsafe boost.fusion.nil_* bhvi(boost.proto.cto.rge* a, boost.fusion.nil_* b, boost.proto.exprns_.qrb* A_0, boost.mpl.void_* A_1, boost.spirit.unused_type* A_2)
  {
    // Returns b unchanged and ignores the expression, state and data, as do bhvl, bhvo and bhvr.
    return b;
  }

  internal static unsafe boost.fusion.nil_* bhvl(boost.proto.cto.rgd* a, boost.fusion.nil_* b, boost.proto.exprns_.qqx* A_0, boost.mpl.void_* A_1, boost.spirit.unused_type* A_2)
  {
    return b;
  }

  internal static unsafe boost.fusion.nil_* bhvo(boost.proto.cto.rgc* a, boost.fusion.nil_* b, boost.proto.exprns_.qqu* A_0, boost.mpl.void_* A_1, boost.spirit.unused_type* A_2)
  {
    return b;
  }

  internal static unsafe boost.fusion.nil_* bhvr(boost.proto.cto.rga* a, boost.fusion.nil_* b, boost.proto.exprns_.qqq* A_0, boost.mpl.void_* A_1, boost.spirit.unused_type* A_2)
  {
    return b;
  }

  internal static unsafe void* bhvs(boost.spirit.qi.qrj* a, uint A_0)
  {
    // bhhr always runs first, and the 64-byte block is freed only when bit 0 of A_0 is set: A_0 =
    // 1 frees it, A_0 = 0 does not. The pointer is returned either way, so after a freeing call it
    // must not be dereferenced.
    bhhr((boost.qqb*)a);
    if ((A_0 & 1u) != 0u)
    {
      delete((void*)a, 64u);
    }
    return (void*)a;
  }

  internal static unsafe boost.fusion.rgm* bhvt(boost.fusion.rgm* a, boost.spirit.classic.cvk* arg0, boost.spirit.classic.cvk* arg1, boost.spirit.classic.cvk* arg2, boost.spirit.info* arg3)
  {
    *(boost.spirit.classic.cvk**)a = arg0;
    *(boost.spirit.classic.cvk**)((nint)a + 4) = arg1;
    *(boost.spirit.classic.cvk**)((nint)a + 8) = arg2;
    *(boost.spirit.info**)((nint)a + 12) = arg3;
    return a;
  }

  internal static unsafe boost.fusion.rhq* bhwc(boost.fusion.rhq* a, boost.spirit.classic.cvk* arg0, boost.spirit.classic.cvk* arg1, boost.spirit.classic.cvk* arg2, boost.spirit.info* arg3)
  {
    *(boost.spirit.classic.cvk**)a = arg0;
    *(boost.spirit.classic.cvk**)((nint)a + 4) = arg1;
    *(boost.spirit.classic.cvk**)((nint)a + 8) = arg2;
    *(boost.spirit.info**)((nint)a + 12) = arg3;
    return a;
  }

  internal static unsafe boost.fusion.eqa* bhwf(boost.proto._state.rii* a, boost.proto.exprns_.qqw* __unnamed000, boost.fusion.eqa* s, boost.spirit.unused_type* __unnamed002)
  {
    // Returns the state s; the other arguments are not read.
    return s;
  }

  internal static unsafe Mivetix.qqt* bhwr(boost.proto.exprns_.qqs* e)
  {
    // Offset 0 holds a node's first child pointer and offset 4 its second; bhwt reads offset 4 of
    // the same node type. bhxc/bhxd, bhxe/bhxf, bhxg/bhxh, bhxi/bhxj and bhxp/bhxq split their
    // node types the same way.
    return *(Mivetix.qqt**)e;
  }

  internal static unsafe boost.proto.exprns_.qqr* bhwt(boost.proto.exprns_.qqs* e)
  {
    return *(boost.proto.exprns_.qqr**)((nint)e + 4);
  }

  internal static unsafe boost.spirit.qi.qqk* bhwz(Mivetix.qpr* e)
  {
    // Reinterprets e as the parser type with no offset, so that parser must start at e's address.
    return (boost.spirit.qi.qqk*)e;
  }

  internal static unsafe boost.proto.exprns_.qra* bhxc(boost.proto.exprns_.qrb* e)
  {
    return *(boost.proto.exprns_.qra**)((nint)e + 4);
  }

  internal static unsafe boost.proto.exprns_.qqr* bhxd(boost.proto.exprns_.qrb* e)
  {
    return *(boost.proto.exprns_.qqr**)e;
  }

  internal static unsafe boost.spirit.qi.ecw* bhxe(boost.proto.exprns_.qqx* e)
  {
    return *(boost.spirit.qi.ecw**)((nint)e + 4);
  }

  internal static unsafe boost.proto.exprns_.qqw* bhxf(boost.proto.exprns_.qqx* e)
  {
    return *(boost.proto.exprns_.qqw**)e;
  }

  internal static unsafe boost.proto.exprns_.qqr* bhxg(boost.proto.exprns_.qqu* e)
  {
    return *(boost.proto.exprns_.qqr**)((nint)e + 4);
  }

  internal static unsafe boost.spirit.cgy* bhxh(boost.proto.exprns_.qqu* e)
  {
    return *(boost.spirit.cgy**)e;
  }

  internal static unsafe boost.proto.exprns_.qqp* bhxi(boost.proto.exprns_.qqq* e)
  {
    return *(boost.proto.exprns_.qqp**)((nint)e + 4);
  }

  internal static unsafe boost.proto.exprns_.dop* bhxj(boost.proto.exprns_.qqq* e)
  {
    return *(boost.proto.exprns_.dop**)e;
  }

  internal static unsafe boost.proto.exprns_.qqv* bhxp(boost.proto.exprns_.qqw* e)
  {
    return *(boost.proto.exprns_.qqv**)((nint)e + 4);
  }

  internal static unsafe boost.spirit.qi.ecw* bhxq(boost.proto.exprns_.qqw* e)
  {
    return *(boost.spirit.qi.ecw**)e;
  }

  internal static unsafe boost.spirit.qi.eps_parser* bhxt(boost.proto.crl* a, boost.spirit.qi.eps_parser* b, boost.spirit.cgy* e, boost.fusion.qyd* s, boost.spirit.unused_type* d)
  {
    // Returns the ready-made b and ignores the expression, state and data; bhxx does the same for
    // its type.
    return b;
  }

  internal static unsafe boost.spirit.qi.eol_parser* bhxx(boost.proto.crl* a, boost.spirit.qi.eol_parser* b, boost.proto.exprns_.dop* e, boost.fusion.qye* s, boost.spirit.unused_type* d)
  {
    return b;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bhyf(boost.detail.function.function_buffer* function_obj_ptr, boost.spirit.classic.cvk* a0, boost.spirit.classic.cvk* a1, boost.spirit.dbj* a2, boost.spirit.qi.cvm* a3)
  {
    // Reads the attribute pointer from the context's first word and passes the context, the
    // attribute and the tag a4 to bilw. bhyh and bhyj do the same through bigw and bilz; all three
    // use function_obj_ptr directly as the stored object instead of dereferencing it as bhup does.
    boost.spirit.unused_type* attr = *(boost.spirit.unused_type**)a2;
    boost.mpl.gy a4;
    return bilw((boost.spirit.qi.qwl*)function_obj_ptr, a0, a1, a2, a3, attr, a4);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bhyh(boost.detail.function.function_buffer* function_obj_ptr, boost.spirit.classic.cvk* a0, boost.spirit.classic.cvk* a1, boost.spirit.rbe* a2, boost.spirit.qi.cvm* a3)
  {
    Mivetix.AST.ScriptTree* attr = *(Mivetix.AST.ScriptTree**)a2;
    boost.mpl.gy a4;
    return bigw((boost.spirit.qi.qwi*)function_obj_ptr, a0, a1, a2, a3, attr, a4);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool bhyj(boost.detail.function.function_buffer* function_obj_ptr, boost.spirit.classic.cvk* a0, boost.spirit.classic.cvk* a1, boost.spirit.dbj* a2, boost.spirit.qi.cvm* a3)
  {
    boost.spirit.unused_type* attr = *(boost.spirit.unused_type**)a2;
    boost.mpl.gy a4;
    return bilz((boost.spirit.qi.qwf*)function_obj_ptr, a0, a1, a2, a3, attr, a4);
  }
}
