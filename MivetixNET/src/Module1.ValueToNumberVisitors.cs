/*
 * Turns a value held in a tagged storage block into a double by dispatching on a type index. Index
 * 0 reads one byte as 0.0 or 1.0, index 1 reads a stored double, and index 2 hands the storage and
 * the visitor's first int to akpn. Other indices only call ajjn and return 0.0. The rest of the
 * file holds small helpers over raw memory: pointer pass-throughs and reinterpret casts,
 * three-word buffers (first, last, end) that are allocated, moved and copied with memmove, length
 * counting for zero-terminated byte strings, guard flags, critical-section locking, and flag or
 * accessor methods on visitor and context objects. Every address is stored in a 32-bit int slot,
 * so these layouts assume 4-byte pointers.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1 {
    /// <summary>
    /// Dispatches on logical_which; internal_which, the tag values and the two trailing pointers
    /// are not read. akyr below has the same body, and akxy forwards to akyr with default tags and
    /// null pointers.
    /// </summary>
    internal static unsafe double akxp(
      int internal_which,
      int logical_which,
      boost.detail.variant.aci* visitor,
      void* storage,
      boost.mpl.gy __unnamed004,
      boost.gx.has_fallback_type_ no_backup_flag,
      boost.mpl.mr* __unnamed006,
      boost.detail.variant.ms* __unnamed007)
    {
      switch (logical_which)
      {
        case 0:
          int num;
          // Any nonzero byte counts as true, so a stored 0x02 gives 1.0 just as 0x01 does.
          if (*(byte*) storage == (byte) 0)
            num = 0;
          else
            num = 1;
          return (double) num;
        case 1:
          return *(double*) storage;
        case 2:
          // akpn receives the first int of the visitor object together with the raw storage
          // pointer, which is reinterpreted for this index.
          return Module1.akpn(*(int*) visitor, (std.hv*) storage);
        default:
          // Indices 3 through 19 call ajjn 21 - logical_which times, so 3 gives 18 calls and 19
          // gives 2. Any other index, including negative ones and 20 or more, gives a single call.
          // The method then returns 0.0 whatever ajjn did.
          int failures = logical_which >= 3 && logical_which <= 19 ? 21 - logical_which : 1;
          for (int i = 0; i < failures; ++i)
            Module1.ajjn();
          return 0.0;
      }
    }

    internal static unsafe Mivetix.Method* akxr(Mivetix.Method* t) => t;

    internal static unsafe std.abx* akxt(std.abx* t) => t;

    /// <summary>
    /// Writes the address a1 into the first 4-byte field of self and returns self, so calls can be
    /// chained. akxx below does the same for a Method pointer.
    /// </summary>
    internal static unsafe boost._bi.adn* akxw(boost._bi.adn* self, std.abx* a1)
    {
      *(int*) self = (int) a1;
      return self;
    }

    internal static unsafe boost._bi.ado* akxx(boost._bi.ado* self, Mivetix.Method* a1)
    {
      *(int*) self = (int) a1;
      return self;
    }

    /// <summary>
    /// Only internal_which, logical_which, visitor and storage carry data. The two tag locals are
    /// never assigned and are passed on only for overload selection, together with two null
    /// pointers.
    /// </summary>
    internal static unsafe double akxy(
      int internal_which,
      int logical_which,
      boost.detail.variant.aci* visitor,
      void* storage)
    {
      boost.gx.has_fallback_type_ noBackupFlag;
      boost.mpl.gy unnamed004;
      return Module1.akyr(internal_which, logical_which, visitor, storage, unnamed004, noBackupFlag, (boost.mpl.mr*) null, (boost.detail.variant.ms*) null);
    }

    /// <summary>
    /// Stores the operand at byte offset 8 and sets the int at offset 0 to 1. That is the layout
    /// akzi reads, with the index at offset 0 and storage at offset 8, and index 1 is the case that
    /// akyr reads back as a double.
    /// </summary>
    internal static unsafe void akxz(boost.gx* self, double* operand, int __unnamed001, boost.mpl.gy __unnamed002)
    {
      *(double*) ((IntPtr) self + 8) = *operand;
      *(int*) self = 1;
    }

    /// <summary>
    /// Reads the storage as one byte and returns 1.0 for any nonzero value, otherwise 0.0. akyw,
    /// akzw and alaf do the same with other parameter lists.
    /// </summary>
    internal static unsafe double akya(
      int internal_which,
      boost.detail.variant.aci* visitor,
      void* storage,
      bool* t,
      boost.gx.has_fallback_type_ __unnamed004,
      int __unnamed005)
    {
      int num;
      if (*(byte*) storage == (byte) 0)
      {
        num = 0;
        return (double) num;
      }
      num = 1;
      return (double) num;
    }

    internal static unsafe double akyb(
      int internal_which,
      boost.detail.variant.aci* visitor,
      void* storage,
      double* t,
      boost.gx.has_fallback_type_ __unnamed004,
      int __unnamed005)
    {
      return *(double*) storage;
    }

    /// <summary>
    /// Same index-2 path as in akxp: the visitor's first int and the storage go to akpn.
    /// </summary>
    internal static unsafe double akyc(
      int internal_which,
      boost.detail.variant.aci* visitor,
      void* storage,
      std.hv* t,
      boost.gx.has_fallback_type_ __unnamed004,
      int __unnamed005)
    {
      return Module1.akpn(*(int*) visitor, (std.hv*) storage);
    }

    /// <summary>
    /// This overload and akye only call ajjn and return 0.0; none of their arguments are read.
    /// </summary>
    internal static unsafe double akyd(
      int internal_which,
      boost.detail.variant.aci* visitor,
      void* storage,
      boost.detail.variant.apply_visitor_unrolled* t,
      boost.gx.has_fallback_type_ __unnamed004,
      int __unnamed005)
    {
      Module1.ajjn();
      return 0.0;
    }

    internal static unsafe double akye(
      int internal_which,
      int logical_which,
      boost.detail.variant.aci* visitor,
      void* storage,
      boost.mpl.hb __unnamed004,
      boost.gx.has_fallback_type_ no_backup_flag,
      boost.mpl.nh* __unnamed006,
      boost.detail.variant.ni* __unnamed007)
    {
      Module1.ajjn();
      return 0.0;
    }

    internal static unsafe boost._mfi.zj* akyk(boost._mfi.zj* f, int __unnamed001) => f;

    /// <summary>
    /// Copies the double into dest and returns 1. The 1 matches the index value that akxz writes
    /// for a stored double.
    /// </summary>
    internal static unsafe int akyn(void* dest, double* operand)
    {
      *(double*) dest = *operand;
      return 1;
    }

    internal static unsafe boost.za* akyo(boost.za* self) => self;

    internal static unsafe boost.za* akyp(boost.za* self) => self;

    internal static unsafe double akyr(
      int internal_which,
      int logical_which,
      boost.detail.variant.aci* visitor,
      void* storage,
      boost.mpl.gy __unnamed004,
      boost.gx.has_fallback_type_ no_backup_flag,
      boost.mpl.mr* __unnamed006,
      boost.detail.variant.ms* __unnamed007)
    {
      switch (logical_which)
      {
        case 0:
          int num;
          if (*(byte*) storage == (byte) 0)
            num = 0;
          else
            num = 1;
          return (double) num;
        case 1:
          return *(double*) storage;
        case 2:
          return Module1.akpn(*(int*) visitor, (std.hv*) storage);
        default:
          int failures = logical_which >= 3 && logical_which <= 19 ? 21 - logical_which : 1;
          for (int i = 0; i < failures; ++i)
            Module1.ajjn();
          return 0.0;
      }
    }

    internal static unsafe boost._bi.zd* akys(boost._bi.zd* v) => v;

    internal static unsafe boost._bi.ze* akyu(boost._bi.ze* v) => v;

    internal static unsafe double akyw(
      int __unnamed000,
      boost.detail.variant.aci* visitor,
      void* storage,
      bool* __unnamed003,
      boost.mpl.hb __unnamed004)
    {
      int num;
      if (*(byte*) storage == (byte) 0)
      {
        num = 0;
        return (double) num;
      }
      num = 1;
      return (double) num;
    }

    internal static unsafe double akyx(
      int __unnamed000,
      boost.detail.variant.aci* visitor,
      void* storage,
      double* __unnamed003,
      boost.mpl.hb __unnamed004)
    {
      return *(double*) storage;
    }

    internal static unsafe double akyy(
      int __unnamed000,
      boost.detail.variant.aci* visitor,
      void* storage,
      std.hv* __unnamed003,
      boost.mpl.hb __unnamed004)
    {
      return Module1.akpn(*(int*) visitor, (std.hv*) storage);
    }

    /// <summary>
    /// Takes no arguments, calls ajjn and returns 0.0, like the other fallback overloads.
    /// </summary>
    internal static double akyz()
    {
      Module1.ajjn();
      return 0.0;
    }

    internal static unsafe boost._bi.yz* akza(boost._bi.yz* v) => v;

    /// <summary>
    /// Reinterpret casts with no checks: the bound-argument pointer v is returned as another
    /// pointer type, and self is ignored. akzd, akze and akzf work the same way.
    /// </summary>
    internal static unsafe Mivetix.MethodRegistrar** akzc(
      boost._bi.ado* self,
      boost._bi.zi* v)
    {
      return (Mivetix.MethodRegistrar**) v;
    }

    internal static unsafe h.yr* akzd(boost._bi.adn* self, boost._bi.zm* v) => (h.yr*) v;

    internal static unsafe Mivetix.CoreTool** akze(
      boost._bi.adn* self,
      boost._bi.zk* v)
    {
      return (Mivetix.CoreTool**) v;
    }

    internal static unsafe h.yt* akzf(boost._bi.adn* self, boost._bi.zl* v) => (h.yt*) v;

    internal static unsafe std.abx* akzg(std.abx* _Arg) => _Arg;

    internal static unsafe Mivetix.Method* akzh(Mivetix.Method* _Arg) => _Arg;

    /// <summary>
    /// Reads the index from offset 0 and converts a negative value n to -1 - n, so -1 becomes 0 and
    /// -2 becomes 1, while values of 0 or more pass through unchanged. It then forwards both the
    /// raw and the converted index to alai, with storage at offset 8.
    /// </summary>
    internal static unsafe void akzi(boost.gx* self, boost.detail.variant.move_into* visitor)
    {
      int num1 = *(int*) self;
      int num2;
      if (num1 < 0)
        num2 = -1 - num1;
      else
        num2 = num1;
      boost.gx.has_fallback_type_ hasFallbackType;
      boost.mpl.gy unnamed002;
      Module1.alai(num1, num2, visitor, (void*) ((IntPtr) self + 8), unnamed002, hasFallbackType, (boost.mpl.mr*) null, (boost.detail.variant.ni*) null);
    }

    /// <summary>
    /// Each getter and setter pair in this group reads or writes the first 4-byte field as an
    /// address. akzk, akzn and akzq return self after writing.
    /// </summary>
    internal static unsafe boost._bi.yz* akzj(boost.detail.ads* self) => (boost._bi.yz*) *(int*) self;

    internal static unsafe boost.detail.ads* akzk(boost.detail.ads* self, boost._bi.yz* v)
    {
      *(int*) self = (int) v;
      return self;
    }

    internal static unsafe boost._bi.yz* akzl(boost._bi.yz* v, int __unnamed001) => v;

    internal static unsafe boost._bi.ze* akzm(boost.detail.adu* self) => (boost._bi.ze*) *(int*) self;

    internal static unsafe boost.detail.adu* akzn(boost.detail.adu* self, boost._bi.ze* v)
    {
      *(int*) self = (int) v;
      return self;
    }

    internal static unsafe boost._bi.ze* akzo(boost._bi.ze* v, int __unnamed001) => v;

    internal static unsafe boost._bi.zd* akzp(boost.detail.adw* self) => (boost._bi.zd*) *(int*) self;

    internal static unsafe boost.detail.adw* akzq(boost.detail.adw* self, boost._bi.zd* v)
    {
      *(int*) self = (int) v;
      return self;
    }

    internal static unsafe boost._bi.zd* akzr(boost._bi.zd* v, int __unnamed001) => v;

    internal static unsafe h.yr* akzs(boost._bi.zm* self) => (h.yr*) self;

    internal static unsafe Mivetix.CoreTool** akzt(boost._bi.zk* self) => (Mivetix.CoreTool**) self;

    internal static unsafe h.yt* akzu(boost._bi.zl* self) => (h.yt*) self;

    internal static unsafe Mivetix.MethodRegistrar** akzv(boost._bi.zi* self) => (Mivetix.MethodRegistrar**) self;

    internal static unsafe double akzw(
      int internal_which,
      boost.detail.variant.aci* visitor,
      void* storage,
      bool* t,
      boost.gx.has_fallback_type_ __unnamed004,
      int __unnamed005)
    {
      int num;
      if (*(byte*) storage == (byte) 0)
      {
        num = 0;
        return (double) num;
      }
      num = 1;
      return (double) num;
    }

    internal static unsafe double akzx(
      int internal_which,
      boost.detail.variant.aci* visitor,
      void* storage,
      double* t,
      boost.gx.has_fallback_type_ __unnamed004,
      int __unnamed005)
    {
      return *(double*) storage;
    }

    internal static unsafe double akzy(
      int internal_which,
      boost.detail.variant.aci* visitor,
      void* storage,
      std.hv* t,
      boost.gx.has_fallback_type_ __unnamed004,
      int __unnamed005)
    {
      return Module1.akpn(*(int*) visitor, (std.hv*) storage);
    }

    internal static unsafe double akzz(
      int internal_which,
      boost.detail.variant.aci* visitor,
      void* storage,
      boost.detail.variant.apply_visitor_unrolled* t,
      boost.gx.has_fallback_type_ __unnamed004,
      int __unnamed005)
    {
      Module1.ajjn();
      return 0.0;
    }

    internal static unsafe double alaa(
      int internal_which,
      int logical_which,
      boost.detail.variant.aci* visitor,
      void* storage,
      boost.mpl.hb __unnamed004,
      boost.gx.has_fallback_type_ no_backup_flag,
      boost.mpl.nh* __unnamed006,
      boost.detail.variant.ni* __unnamed007)
    {
      Module1.ajjn();
      return 0.0;
    }

    /// <summary>
    /// Reads the operand pointer directly instead of a separate storage block; any nonzero byte
    /// gives 1.0.
    /// </summary>
    internal static unsafe double alab(
      boost.detail.variant.aci* self,
      bool* operand,
      int __unnamed001)
    {
      int num;
      if (*(byte*) operand == (byte) 0)
      {
        num = 0;
        return (double) num;
      }
      num = 1;
      return (double) num;
    }

    internal static unsafe double alac(
      boost.detail.variant.aci* self,
      double* operand,
      int __unnamed001)
    {
      return *operand;
    }

    internal static unsafe double alad(
      boost.detail.variant.aci* self,
      std.hv* operand,
      int __unnamed001)
    {
      // Passes the first int of self and the operand pointer to akpn, the same call as the index-2
      // case in akxp.
      return Module1.akpn(*(int*) self, operand);
    }

    /// <summary>
    /// Forwards to alai with uninitialised tag values and null trailing pointers, as akzi does.
    /// </summary>
    internal static unsafe void alae(
      int internal_which,
      int logical_which,
      boost.detail.variant.move_into* visitor,
      void* storage)
    {
      boost.gx.has_fallback_type_ hasFallbackType;
      boost.mpl.gy unnamed002;
      Module1.alai(internal_which, logical_which, visitor, storage, unnamed002, hasFallbackType, (boost.mpl.mr*) null, (boost.detail.variant.ni*) null);
    }

    internal static unsafe double alaf(
      int __unnamed000,
      boost.detail.variant.aci* visitor,
      void* storage,
      bool* __unnamed003,
      boost.mpl.hb __unnamed004)
    {
      int num;
      if (*(byte*) storage == (byte) 0)
      {
        num = 0;
        return (double) num;
      }
      num = 1;
      return (double) num;
    }

    internal static unsafe double alag(
      int __unnamed000,
      boost.detail.variant.aci* visitor,
      void* storage,
      double* __unnamed003,
      boost.mpl.hb __unnamed004)
    {
      return *(double*) storage;
    }

    internal static unsafe double alah(
      int __unnamed000,
      boost.detail.variant.aci* visitor,
      void* storage,
      std.hv* __unnamed003,
      boost.mpl.hb __unnamed004)
    {
      return Module1.akpn(*(int*) visitor, (std.hv*) storage);
    }

    internal static unsafe double alaj(
      boost.detail.variant.aci* self,
      bool* operand,
      int __unnamed001)
    {
      int num;
      if (*(byte*) operand == (byte) 0)
      {
        num = 0;
        return (double) num;
      }
      num = 1;
      return (double) num;
    }

    internal static unsafe double alak(
      boost.detail.variant.aci* self,
      double* operand,
      int __unnamed001)
    {
      return *operand;
    }

    internal static unsafe double alal(
      boost.detail.variant.aci* self,
      std.hv* operand,
      int __unnamed001)
    {
      return Module1.akpn(*(int*) self, operand);
    }

    /// <summary>
    /// This overload and alaq only call ajjn.
    /// </summary>
    internal static unsafe void alap(
      int internal_which,
      boost.detail.variant.move_into* visitor,
      void* storage,
      boost.detail.variant.apply_visitor_unrolled* t,
      boost.gx.has_fallback_type_ __unnamed004,
      int __unnamed005)
    {
      Module1.ajjn();
    }

    internal static unsafe void alaq(
      int internal_which,
      int logical_which,
      boost.detail.variant.move_into* visitor,
      void* storage,
      boost.mpl.hb __unnamed004,
      boost.gx.has_fallback_type_ no_backup_flag,
      boost.mpl.nh* __unnamed006,
      boost.detail.variant.ni* __unnamed007)
    {
      Module1.ajjn();
    }

    internal static unsafe double* alax(double* t) => t;

    /// <summary>
    /// Placement form: no memory is allocated, and the given address comes back unchanged. The
    /// matching delete below does nothing, because nothing was allocated.
    /// </summary>
    internal static unsafe void* @new(
      uint __unnamed000,
      void* _Where,
      aa.__clr_placement_new_t __unnamed002)
    {
      return _Where;
    }

    internal static unsafe void delete(void* __unnamed000, void* __unnamed001, aa.__clr_placement_new_t __unnamed002)
    {
    }

    /// <summary>
    /// Initialisers for the static fields yoo, yid and ykd. The first two take their value from
    /// bsbq, the last from bsbr.
    /// </summary>
    internal static unsafe void albt() => Module1.yoo = Module1.bsbq();

    internal static unsafe void albu() => Module1.yid = Module1.bsbq();

    internal static unsafe void albv() => Module1.ykd = Module1.bsbr();

    internal static unsafe int albw(boost.system.error_code* self) => *(int*) self;

    /// <summary>
    /// The null context's query methods all return constants: 0.0 here and false from alco, alcp
    /// and alcq. alcr ignores every argument.
    /// </summary>
    internal static unsafe double alcl(Mivetix.ExecutionNullContext* self) => 0.0;

    /// <summary>
    /// Getter and setter for the int at byte offset 4, the only state these ExecutionNullContext
    /// methods touch.
    /// </summary>
    internal static unsafe int alcm(Mivetix.ExecutionNullContext* self) => *(int*) ((IntPtr) self + 4);

    internal static unsafe void alcn(Mivetix.ExecutionNullContext* self, int value) => *(int*) ((IntPtr) self + 4) = value;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool alco(Mivetix.ExecutionNullContext* self) => false;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool alcp(Mivetix.ExecutionNullContext* self) => false;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool alcq(Mivetix.ExecutionNullContext* self) => false;

    internal static unsafe void alcr(
      Mivetix.ExecutionNullContext* self,
      Mivetix.LogOutputType.Type logOutputType,
      std.hv* context,
      std.hv* message)
    {
    }

    internal static unsafe void alcs(std.agc* self) => Module1.alcy(self);

    /// <summary>
    /// Returns true exactly when the int at byte offset 16 is zero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool alcv(std.hv* self) => (byte) (*(int*) ((IntPtr) self + 16) == 0 ? 1 : 0) != (byte) 0;

    /// <summary>
    /// Counts bytes up to the first zero byte and then calls the three-argument akac overload with
    /// that count. An empty string gives a count of 0, and the terminator is not counted, so "ab\0"
    /// gives 2. The input must be zero-terminated.
    /// </summary>
    internal static unsafe std.hv* akac(std.hv* self, sbyte* _Ptr)
    {
      sbyte* numPtr = _Ptr;
      if ((int) *_Ptr != 0)
      {
        do
        {
          ++numPtr;
        }
        while ((int) *numPtr != 0);
      }
      int num = (int) (numPtr - _Ptr);
      return Module1.akac(self, _Ptr, (uint) num);
    }

    /// <summary>
    /// Same length scan as akac above, and it ends in the same three-argument akac call.
    /// </summary>
    internal static unsafe std.hv* alcw(std.hv* self, sbyte* _Ptr)
    {
      sbyte* numPtr = _Ptr;
      if ((int) *_Ptr != 0)
      {
        do
        {
          ++numPtr;
        }
        while ((int) *numPtr != 0);
      }
      int num = (int) (numPtr - _Ptr);
      return Module1.akac(self, _Ptr, (uint) num);
    }

    /// <summary>
    /// Picks the source address from the layout of _Right. When the uint at offset 20 is 16 or
    /// more, the bytes are read through the address stored at offset 0; otherwise they are read
    /// from _Right itself. The count passed to akac is the int at offset 16.
    /// </summary>
    internal static unsafe std.hv* alcw(std.hv* self, std.hv* _Right)
    {
      sbyte* voidPtr = (sbyte*) _Right;
      int num;
      if (16U > (uint) *(int*) ((IntPtr) _Right + 20))
        num = 0;
      else
        num = 1;
      if ((byte) num != (byte) 0)
        voidPtr = (sbyte*) *(int*) _Right;
      return Module1.akac(self, voidPtr, (uint) *(int*) ((IntPtr) _Right + 16));
    }

    /// <summary>
    /// Same zero-terminated length scan as above, but the call goes to akqs.
    /// </summary>
    internal static unsafe std.hv* alcx(std.hv* self, sbyte* _Ptr)
    {
      sbyte* numPtr = _Ptr;
      if ((int) *_Ptr != 0)
      {
        do
        {
          ++numPtr;
        }
        while ((int) *numPtr != 0);
      }
      int num = (int) (numPtr - _Ptr);
      return Module1.akqs(self, _Ptr, (uint) num);
    }

    internal static unsafe std.agd* alcz(std.agc* self) => (std.agd*) self;

    /// <summary>
    /// alda and aldd have empty bodies, so the given ranges are left as they are.
    /// </summary>
    internal static unsafe void alda(std.agc* self, int* _First, int* _Last)
    {
    }

    internal static unsafe std.agd* aldc(std.agy* self) => (std.agd*) self;

    internal static unsafe void aldd(int* _First, int* _Last, std.agd* _Al)
    {
    }

    internal static unsafe void aldo(boost.offset_separator* self) => Module1.alcy((std.agc*) self);

    /// <summary>
    /// Does nothing when the first field is zero; otherwise it passes that value to alcy.
    /// </summary>
    internal static unsafe void alfv(std.ahs* self)
    {
      uint num = (uint) *(int*) self;
      if (num == 0U)
        return;
      Module1.alcy(num);
    }

    /// <summary>
    /// Sets all three words (first, last, end) to zero, the empty state.
    /// </summary>
    internal static unsafe std.aie* algm(std.aie* self)
    {
      *(int*) self = 0;
      *(int*) ((IntPtr) self + 4) = 0;
      *(int*) ((IntPtr) self + 8) = 0;
      return self;
    }

    /// <summary>
    /// Allocates room for _Newcapacity ints through algt. First and last both point at the start,
    /// and end lies _Newcapacity * 4 bytes further on. For example, a capacity of 10 puts end 40
    /// bytes past the start, with no elements in use yet. A capacity of 0 makes algt return null,
    /// so all three words become 0.
    /// </summary>
    internal static unsafe void algq(std.agc* self, uint _Newcapacity)
    {
      int* voidPtr = Module1.algt((std.agd*) self, _Newcapacity);
      *(int*) self = (int) voidPtr;
      *(int*) ((IntPtr) self + 4) = (int) voidPtr;
      *(int*) ((IntPtr) self + 8) = (int) _Newcapacity * 4 + (int) voidPtr;
    }

    /// <summary>
    /// Moves the three words from _Right into self and zeroes each one in _Right, so only self
    /// refers to the buffer afterwards. Any buffer self held before is overwritten without being
    /// passed to a release call here.
    /// </summary>
    internal static unsafe std.agc* bsow(std.agc* self, std.agc* _Right)
    {
      int* voidPtr1 = (int*) *(int*) ((IntPtr) _Right + 8);
      *(int*) ((IntPtr) _Right + 8) = 0;
      int* voidPtr2 = (int*) *(int*) ((IntPtr) _Right + 4);
      *(int*) ((IntPtr) _Right + 4) = 0;
      int* voidPtr3 = (int*) *(int*) _Right;
      *(int*) _Right = 0;
      *(int*) self = (int) voidPtr3;
      *(int*) ((IntPtr) self + 4) = (int) voidPtr2;
      *(int*) ((IntPtr) self + 8) = (int) voidPtr1;
      return self;
    }

    internal static unsafe std.agd* bsor(std.agc* self) => (std.agd*) self;

    internal static unsafe std.agd* algs(std.agd* self, std.agd* _Al) => self;

    /// <summary>
    /// The limit 1073741823 is the largest count whose byte size, count * 4, still fits in 32 bits.
    /// For larger counts ajhi is called first; 1073741824 * 4 would wrap to 0.
    /// </summary>
    internal static unsafe int* algt(std.agd* self, uint _Count)
    {
      if (_Count > 1073741823U)
        Module1.ajhi();
      uint num2 = _Count * 4U;
      void* voidPtr;
      // Byte sizes of 4096 or more go to ajqv and smaller nonzero sizes go to new. For example,
      // 1024 ints is 4096 bytes and goes to ajqv, while 1023 ints is 4092 bytes and goes to new. A
      // size of zero allocates nothing and returns null.
      if (num2 >= 4096U)
        voidPtr = Module1.ajqv(num2);
      else if (num2 != 0U)
        voidPtr = Module1.@new(num2);
      else
        voidPtr = (void*) null;
      return (int*) voidPtr;
    }

    internal static unsafe std.agd* bsos(std.agy* self) => (std.agd*) self;

    internal static unsafe std.agd* algu(std.agd* _Arg) => _Arg;

    /// <summary>
    /// Exchange: stores the new value in *_Val and returns the previous one.
    /// </summary>
    internal static unsafe int* algv(int** _Val, void** _New_val)
    {
      int num = *(int*) _Val;
      *(int*) _Val = *(int*) _New_val;
      return (int*) num;
    }

    /// <summary>
    /// Copies the three given words into self in the order first, last, end. The allocator argument
    /// is not stored.
    /// </summary>
    internal static unsafe std.agy* algw(
      std.agy* self,
      std._One_then_variadic_args_t __unnamed000,
      std.agd* _Val1,
      int** first,
      int** last,
      int** end)
    {
      *(int*) self = *(int*) first;
      *(int*) ((IntPtr) self + 4) = *(int*) last;
      *(int*) ((IntPtr) self + 8) = *(int*) end;
      return self;
    }

    internal static unsafe std.agy* algx(
      std.agy* self,
      std._One_then_variadic_args_t __unnamed000,
      std.agd* _Val1)
    {
      *(int*) self = 0;
      *(int*) ((IntPtr) self + 4) = 0;
      *(int*) ((IntPtr) self + 8) = 0;
      return self;
    }

    internal static unsafe int* algy(std.agc* self, int* _First, int* _Last, int* _Dest) => Module1.alhq(_First, _Last, _Dest, (std.agd*) self);

    /// <summary>
    /// Sets the first word to the second word and returns that value.
    /// </summary>
    internal static unsafe int* alhf(std.ajg* self)
    {
      int num = *(int*) ((IntPtr) self + 4);
      *(int*) self = num;
      return (int*) num;
    }

    internal static unsafe void alhg(std.ajg* self)
    {
    }

    /// <summary>
    /// Both the first and second words start at _Dest, and the allocator address goes in the third
    /// word. alhf later sets the first word to the second.
    /// </summary>
    internal static unsafe std.ajg* alhh(std.ajg* self, int* _Dest, std.agd* _Al_)
    {
      *(int*) self = (int) _Dest;
      *(int*) ((IntPtr) self + 4) = (int) _Dest;
      *(int*) ((IntPtr) self + 8) = (int) _Al_;
      return self;
    }

    internal static unsafe std.aie* algm(std.aie* self, int* _First, int* _Last, int* _End)
    {
      *(int*) self = (int) _First;
      *(int*) ((IntPtr) self + 4) = (int) _Last;
      *(int*) ((IntPtr) self + 8) = (int) _End;
      return self;
    }

    internal static unsafe int* alhm(int* _Ptr) => _Ptr;

    internal static unsafe int* alhn(int** _Val) => (int*) *(int*) _Val;

    internal static unsafe std.agd* alho(std.agd* _Arg) => _Arg;

    internal static unsafe int** alhp(int** _Arg) => _Arg;

    /// <summary>
    /// Copies the bytes between _First and _Last with memmove, so overlapping ranges are allowed.
    /// The returned end is the byte count rounded down to whole ints and added to _Dest; for
    /// example, 12 bytes gives _Dest + 12.
    /// </summary>
    internal static unsafe int* alhq(int* _First, int* _Last, int* _Dest, std.agd* _Al)
    {
      int num1 = (int) ((byte*) _Last - (byte*) _First);
      Module1.memmove((void*) _Dest, (void*) _First, (uint) num1);
      return (int*) ((num1 >> 2) * 4 + (int) _Dest);
    }

    internal static unsafe int* alhr(int** _It) => (int*) *(int*) _It;

    /// <summary>
    /// Like alhq, but the byte count is added to _Dest without rounding.
    /// </summary>
    internal static unsafe int* alhs(int* _First, int* _Last, int* _Dest)
    {
      uint num = (uint) ((byte*) _Last - (byte*) _First);
      Module1.memmove((void*) _Dest, (void*) _First, num);
      return (int*) ((int) num + (int) _Dest);
    }

    internal static unsafe void* alie(int* _It) => (void*) _It;

    internal static unsafe int* alif(int* _Arg) => _Arg;

    internal static unsafe void alig(std.agd* __unnamed000, int* _Ptr, int* _Val) => *_Ptr = *_Val;

    internal static unsafe void* @new(uint __unnamed000, void* _Where, cx.__clr_placement_new_t __unnamed002) => _Where;

    internal static unsafe std._Container_base0* alkf(std._Iterator_base0* self) => (std._Container_base0*) null;

    internal static unsafe void alkg(std.exception* exception)
    {
    }

    /// <summary>
    /// Returns true when the first word is zero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool alkl(boost.detail.shared_count* self) => (byte) (*(int*) self == 0 ? 1 : 0) != (byte) 0;

    internal static unsafe boost.detail.variant.assign_storage* alko(
      boost.detail.variant.assign_storage* self,
      void* rhs_storage)
    {
      *(int*) self = (int) rhs_storage;
      return self;
    }

    internal static unsafe boost.detail.variant.move_storage* alkp(
      boost.detail.variant.move_storage* self,
      void* rhs_storage)
    {
      *(int*) self = (int) rhs_storage;
      return self;
    }

    internal static unsafe boost.none_t* alkw(boost.none_t* self, boost.none_t.init_tag tag)
    {
      return self;
    }

    /// <summary>
    /// The guard's flag byte starts at 0, and alkz sets it to 1.
    /// </summary>
    internal static unsafe boost.multi_index.detail.scope_guard_impl_base* alky(
      boost.multi_index.detail.scope_guard_impl_base* self)
    {
      *(sbyte*) self = (sbyte) 0;
      return self;
    }

    internal static unsafe void alkz(boost.multi_index.detail.scope_guard_impl_base* self) => *(sbyte*) self = (sbyte) 1;

    internal static unsafe void alla(boost.multi_index.detail.scope_guard_impl_base* self)
    {
    }

    /// <summary>
    /// Takes the flag from other and then sets other's flag to 1, so after the transfer only self
    /// can still hold 0.
    /// </summary>
    [SpecialName]
    internal static unsafe boost.multi_index.detail.scope_guard_impl_base* alky(
      boost.multi_index.detail.scope_guard_impl_base* self,
      boost.multi_index.detail.scope_guard_impl_base* other)
    {
      *(byte*) self = *(byte*) other;
      *(sbyte*) other = (sbyte) 1;
      return self;
    }

    /// <summary>
    /// Passes the word at offset 4 to ajiz only when it is nonzero. allo, almb, almc, almd, alme,
    /// almf and alnb repeat this.
    /// </summary>
    internal static unsafe void allh(boost.ann* self)
    {
      uint num = (uint) *(int*) ((IntPtr) self + 4);
      if (num == 0U)
        return;
      Module1.ajiz(num);
    }

    internal static unsafe std.ano* alli(boost.signals2.slot_base* self) => (std.ano*) self;

    internal static unsafe void allo(boost.anp* self)
    {
      uint num = (uint) *(int*) ((IntPtr) self + 4);
      if (num == 0U)
        return;
      Module1.ajiz(num);
    }

    /// <summary>
    /// Returns false only when the byte at offset 12 is set and allq returns false. allq is not
    /// called when the byte is clear.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool allr(boost.signals2.detail.connection_body_base* self) => (byte) (*(byte*) ((IntPtr) self + 12) != (byte) 0 && !Module1.allq(self) ? 0 : 1) != (byte) 0;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool alls(boost.signals2.detail.connection_body_base* self) => *(byte*) ((IntPtr) self + 12) != (byte) 0;

    /// <summary>
    /// allw and allx wrap EnterCriticalSection and LeaveCriticalSection on the mutex memory. Under
    /// Win32 rules every enter must be matched by a leave on the same thread.
    /// </summary>
    internal static unsafe void allw(boost.signals2.mutex* self) => Module1.EnterCriticalSection((_RTL_CRITICAL_SECTION*) self);

    internal static unsafe void allx(boost.signals2.mutex* self) => Module1.LeaveCriticalSection((_RTL_CRITICAL_SECTION*) self);

    /// <summary>
    /// Passes the value to bspo together with the field at byte offset 24 of the visitor.
    /// </summary>
    internal static unsafe void allz(Mivetix.Expressions.EvaluateVisitor* self, boost.gx* value) => Module1.bspo((boost.gx*) ((IntPtr) self + 24), value);

    internal static unsafe void almb(boost.anu* self)
    {
      uint num = (uint) *(int*) ((IntPtr) self + 4);
      if (num == 0U)
        return;
      Module1.ajiz(num);
    }

    internal static unsafe void almc(boost.anw* self)
    {
      uint num = (uint) *(int*) ((IntPtr) self + 4);
      if (num == 0U)
        return;
      Module1.ajiz(num);
    }

    internal static unsafe void almd(boost.anv* self)
    {
      uint num = (uint) *(int*) ((IntPtr) self + 4);
      if (num == 0U)
        return;
      Module1.ajiz(num);
    }

    internal static unsafe void alme(boost.anx* self)
    {
      uint num = (uint) *(int*) ((IntPtr) self + 4);
      if (num == 0U)
        return;
      Module1.ajiz(num);
    }

    internal static unsafe void almf(boost.anz* self)
    {
      uint num = (uint) *(int*) ((IntPtr) self + 4);
      if (num == 0U)
        return;
      Module1.ajiz(num);
    }

    /// <summary>
    /// Copies the first word, then passes the fields at offset 8 of self and other to ajlg.
    /// </summary>
    [SpecialName]
    internal static unsafe Mivetix.AST.ExpressionNode* ajjt(
      Mivetix.AST.ExpressionNode* self,
      Mivetix.AST.ExpressionNode* other)
    {
      *(int*) self = *(int*) other;
      Module1.ajlg((boost.gz*) ((IntPtr) self + 8), (boost.gz*) ((IntPtr) other + 8));
      return self;
    }

    internal static unsafe void alms(std.aob* self) => Module1.amdc((std.apb*) self, (std.app*) self);

    internal static unsafe void almx(Mivetix.Expressions.OptimizeVisitor* self, std.hv* variableRef)
    {
    }

    internal static unsafe void almx(Mivetix.Expressions.OptimizeVisitor* self, boost.gx* value)
    {
    }

    /// <summary>
    /// Sets the context word at offset 0, the flag word at offset 4 and the byte at offset 8 to
    /// zero. The overload below stores the given context instead.
    /// </summary>
    internal static unsafe Mivetix.Expressions.ContentVisitor* almy(
      Mivetix.Expressions.ContentVisitor* self)
    {
      *(int*) self = 0;
      *(int*) ((IntPtr) self + 4) = 0;
      *(sbyte*) ((IntPtr) self + 8) = (sbyte) 0;
      return self;
    }

    internal static unsafe Mivetix.Expressions.ContentVisitor* almy(
      Mivetix.Expressions.ContentVisitor* self,
      Mivetix.ScriptContext* context)
    {
      *(int*) self = (int) context;
      *(int*) ((IntPtr) self + 4) = 0;
      *(sbyte*) ((IntPtr) self + 8) = (sbyte) 0;
      return self;
    }

    /// <summary>
    /// Each overload ORs its own bit into the word at offset 4: 2 for a variable reference and 1
    /// for a number. The bits build up, so after both kinds have been visited the word holds 3.
    /// </summary>
    internal static unsafe void almz(Mivetix.Expressions.ContentVisitor* self, std.hv* variableRef) => *(int*) ((IntPtr) self + 4) |= 2;

    internal static unsafe void almz(Mivetix.Expressions.ContentVisitor* self, boost.gx* number) => *(int*) ((IntPtr) self + 4) |= 1;

    internal static unsafe void alnb(boost.aod* self)
    {
      uint num = (uint) *(int*) ((IntPtr) self + 4);
      if (num == 0U)
        return;
      Module1.ajiz(num);
    }

    internal static unsafe Mivetix.Method* alnh(boost.aod* self) => (Mivetix.Method*) *(int*) self;

    internal static unsafe std.amg* alni(std.amg* self)
    {
      Module1.altd((std.amt*) self);
      return self;
    }

    internal static unsafe std.aoe* alnj(std.amg* self) => (std.aoe*) (*(int*) self + 16);

    /// <summary>
    /// Returns true when the first words of the two objects differ. alnn and alnw compare the same
    /// way.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool alnk(std.aof* self, std.aof* _Right) => (byte) ((byte) (*(int*) self == *(int*) _Right ? 1 : 0) == (byte) 0 ? 1 : 0) != (byte) 0;

    /// <summary>
    /// Adds 16 to the address stored in the first word; alnj does the same, and alnv below adds 8.
    /// </summary>
    internal static unsafe std.aoh* alnl(std.aog* self) => (std.aoh*) (*(int*) self + 16);

    internal static unsafe std.aog* alnm(std.aoi* self, std.aog* result, std.hv* _Keyval)
    {
      *(int*) result = Module1.amcz(self, _Keyval);
      return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool alnn(std.wm* self, std.wm* _Right) => (byte) ((byte) (*(int*) self == *(int*) _Right ? 1 : 0) == (byte) 0 ? 1 : 0) != (byte) 0;

    internal static unsafe Mivetix.AST.BinaryExpressionElem* alno(std.wm* self) => (Mivetix.AST.BinaryExpressionElem*) *(int*) self;

    /// <summary>
    /// Zeroes both words, then stores the result of amev in the first one.
    /// </summary>
    internal static unsafe std.aob* alnp(std.aob* self)
    {
      *(int*) self = 0;
      *(int*) ((IntPtr) self + 4) = 0;
      *(int*) self = Module1.amev((std.app*) self);
      return self;
    }

    /// <summary>
    /// Returns true when the word at offset 4 is zero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool alnr(std.aoj* self) => (byte) (*(int*) ((IntPtr) self + 4) == 0 ? 1 : 0) != (byte) 0;

    internal static unsafe void alnt(std.aoj* self) => Module1.amdc((std.apb*) self, (std.app*) self);

    internal static unsafe Mivetix.Expressions.Link* alnv(std.aol* self) => (Mivetix.Expressions.Link*) (*(int*) self + 8);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool alnw(std.amf* self, std.amf* _Right) => (byte) ((byte) (*(int*) self == *(int*) _Right ? 1 : 0) == (byte) 0 ? 1 : 0) != (byte) 0;

    /// <summary>
    /// Passes self, the address in its first word, and _Val to amde.
    /// </summary>
    internal static unsafe void alny(std.aoa* self, Mivetix.Expressions.Link* _Val) => Module1.amde(self, *(int*) self, _Val);
}
