/*
 * Static helpers that work on native objects in raw memory, read and written as 32-bit words at
 * fixed offsets from the pointers they receive. Most of them return the address of a field, copy,
 * swap or zero words, or retype a pointer, and many come in near-identical copies for different
 * pointer types. The allocation helpers check an element count against a limit, turn it into a
 * byte size and obtain memory from ajqv or @new, or return null for zero. apnu uses apou to lay
 * out a three-word buffer, apoz turns a year/month/day record into a day number, and apjo and its
 * copies test two tagged records for equivalence.
 */
using boost.gregorian;
using std;
using Mivetix;
using Mivetix.Interpreter.Impl;
using System;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{

		/// <summary>
		/// Reads the month value of a greg_month record through a native thiscall entry; apoz calls
		/// it twice for one date.
		/// </summary>
		[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged)]
		internal static unsafe extern ushort bscw(boost.gregorian.greg_month* month);

		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool apit(std.bmm* a, std.bmm* _Right)
		{
			// Equality looks only at the first 32-bit word of each object, so two objects holding
			// the same pointer there compare equal whatever their other bytes hold.
			return *(int*)a == *(int*)_Right;
		}

		internal unsafe static std.bmt* apiu(std.bmm* a)
		{
			// Reads the first word as an address and steps 16 bytes past it, so a first word of
			// 1000 yields 1016 and a zero first word yields 16.
			return (std.bmt*)(*(int*)a + 16);
		}

		internal unsafe static std.bcv* apdj(std.bcv* a, std.bnh* _Pnode, std.bma* _Plist)
		{
			*(int*)a = (int)_Pnode;
			return a;
		}

		internal unsafe static std.bmu* apiw(std.bce* a)
		{
			// Same 16-byte step past the stored pointer as apiu, for this pointer type.
			return (std.bmu*)(*(int*)a + 16);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool apix(std.bmj* a, std.bmj* _Right)
		{
			// Same first-word equality as apit, for this pointer type.
			return *(int*)a == *(int*)_Right;
		}

		internal unsafe static std.bmu* apiy(std.bmj* a)
		{
			return (std.bmu*)(*(int*)a + 16);
		}

		internal unsafe static std.bct* apdo(std.bct* a, std.bng* _Pnode, std.bly* _Plist)
		{
			*(int*)a = (int)_Pnode;
			return a;
		}

		internal unsafe static std.bmv* apja(std.bcb* a)
		{
			return (std.bmv*)(*(int*)a + 16);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool apjb(std.bmg* a, std.bmg* _Right)
		{
			return *(int*)a == *(int*)_Right;
		}

		internal unsafe static std.bmv* apjc(std.bmg* a)
		{
			return (std.bmv*)(*(int*)a + 16);
		}

		internal unsafe static std.bcr* apdt(std.bcr* a, std.bnf* _Pnode, std.blw* _Plist)
		{
			*(int*)a = (int)_Pnode;
			return a;
		}

		internal unsafe static void apje(boost.bmf* a, boost.bmf* other)
		{
			// Exchanges the first words of a and other through a temporary, so each ends up with
			// the pointer the other held.
			boost.signals2.bfs* ptr = (boost.signals2.bfs*)(*(int*)a);
			*(int*)a = *(int*)other;
			*(int*)other = (int)ptr;
			// The second word, at offset 4, is exchanged the same way, so both words of each pair
			// move together and neither count object is touched.
			boost.detail.sp_counted_base* counter = (boost.detail.sp_counted_base*)(*(int*)((nint)other + 4));
			*(int*)((nint)other + 4) = *(int*)((nint)a + 4);
			*(int*)((nint)a + 4) = (int)counter;
		}

		internal unsafe static boost.bmf* apjf(boost.bmf* a)
		{
			*(int*)a = 0;
			*(int*)((nint)a + 4) = 0;
			return a;
		}

		internal unsafe static void apjg(boost.ard* a, boost.ard* other)
		{
			// Same two-word swap as apje, for this pair type.
			boost.signals2.atx* ptr = (boost.signals2.atx*)(*(int*)a);
			*(int*)a = *(int*)other;
			*(int*)other = (int)ptr;
			boost.detail.sp_counted_base* counter = (boost.detail.sp_counted_base*)(*(int*)((nint)other + 4));
			*(int*)((nint)other + 4) = *(int*)((nint)a + 4);
			*(int*)((nint)a + 4) = (int)counter;
		}

		internal unsafe static boost.ard* apjh(boost.ard* a)
		{
			*(int*)a = 0;
			*(int*)((nint)a + 4) = 0;
			return a;
		}

		internal unsafe static void apji(boost.aqw* a, boost.aqw* other)
		{
			// Same two-word swap as apje, for this pair type.
			boost.signals2.atw* ptr = (boost.signals2.atw*)(*(int*)a);
			*(int*)a = *(int*)other;
			*(int*)other = (int)ptr;
			boost.detail.sp_counted_base* counter = (boost.detail.sp_counted_base*)(*(int*)((nint)other + 4));
			*(int*)((nint)other + 4) = *(int*)((nint)a + 4);
			*(int*)((nint)a + 4) = (int)counter;
		}

		internal unsafe static boost.aqw* apjj(boost.aqw* a)
		{
			*(int*)a = 0;
			*(int*)((nint)a + 4) = 0;
			return a;
		}

		internal unsafe static boost.signals2.detail.bjz* apjk(boost.bls* a)
		{
			// Unlike the 16-byte helpers, the stored first word is returned as the pointer itself
			// with no offset added.
			return (boost.signals2.detail.bjz*)(*(int*)a);
		}

		internal unsafe static boost.signals2.detail.bkc* apjl(boost.blq* a)
		{
			return (boost.signals2.detail.bkc*)(*(int*)a);
		}

		internal unsafe static boost.signals2.detail.bkf* apjm(boost.blp* a)
		{
			return (boost.signals2.detail.bkf*)(*(int*)a);
		}

		internal unsafe static boost.blp* apjn(std.bca* a)
		{
			// Steps 8 bytes past the stored pointer, not 16; apkc, aplt, apne and apoi use the
			// same offset.
			return (boost.blp*)(*(int*)a + 8);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool apjo(boost.signals2.detail.bjm* a, std.aqx* arg1, std.aqx* arg2)
		{
			// The first word of each record is a tag; records with different tags are ordered by
			// tag alone.
			int num = *(int*)arg1;
			int num2 = *(int*)arg2;
			// With equal tags only tag 1 compares the word at offset 8; for tags 1 and 1 with 5
			// and 7, firstLess is true, while for tags 0 and 0 it stays false whatever those words
			// hold.
			bool firstLess = num != num2 ? num < num2 : num == 1 && *(int*)((nint)arg1 + 8) < *(int*)((nint)arg2 + 8);
			if (firstLess)
			{
				// If either record orders before the other they are not equivalent, so the answer
				// is false at once.
				return false;
			}
			bool secondLess = num2 != num ? num2 < num : num2 == 1 && *(int*)((nint)arg2 + 8) < *(int*)((nint)arg1 + 8);
			// True only when neither record is less than the other, so it tests equivalence rather
			// than order.
			return !secondLess;
		}

		internal unsafe static std.blw* bsti(std.bcs* a)
		{
			// No dereference: this is the address of the field at offset 4 inside a itself, and
			// bstj returns that same address under a different type.
			return (std.blw*)((nint)a + 4);
		}

		internal unsafe static std.blx* bstj(std.bcs* a)
		{
			return (std.blx*)((nint)a + 4);
		}

		/// <summary>
		/// Passes the field at offset 4 to apyi and writes apyi's result back over that field.
		/// </summary>
		internal unsafe static void apjr(std.bcs* a)
		{
			*(int*)((nint)a + 4) = apyi((std.blx*)((nint)a + 4));
		}

		internal unsafe static std.blx* apjs(std.blx* a, std.blx* _Al)
		{
			// Returns a unchanged; _Al is never read.
			return a;
		}

		internal unsafe static std.bmx* apjt(std.bns* a)
		{
			return (std.bmx*)a;
		}

		internal unsafe static std.bmx* bstr(std.bkn* a)
		{
			return (std.bmx*)a;
		}

		/// <summary>
		/// Copies the first word of a into b and returns b, so both hold the same pointer value;
		/// apae does the same for another result type.
		/// </summary>
		internal unsafe static std.bcc* apjw(std.bkn* a, std.bcc* b)
		{
			*(int*)b = *(int*)a;
			return b;
		}

		internal unsafe static std.bca* apae(std.bkn* a, std.bca* b)
		{
			*(int*)b = *(int*)a;
			return b;
		}

		internal unsafe static std.bmx* apjy(std.bmx* a, std.bmx* _Al)
		{
			return a;
		}

		internal unsafe static std.bmh* apjz(std.bmx* a, uint _Count)
		{
			// 268435455 is the largest count whose product with 16 still fits in a uint (268435455
			// × 16 = 4294967280); larger counts go to ajhi before the multiply.
			if (_Count > 268435455)
			{
				ajhi();
			}
			uint count = _Count * 16;
			// Sizes of 4096 bytes or more go to ajqv, smaller non-zero sizes go to @new, and a
			// count of zero returns null without allocating.
			void* value = ((count >= 4096) ? ajqv(count) : ((count == 0) ? null : @new(count)));
			return (std.bmh*)value;
		}

		[SpecialName]
		internal unsafe static boost.bnm* apka(boost.bnm* a, boost.bnm* f)
		{
			*(int*)a = 0;
			// The first word is zeroed before apod runs, so apod starts from an empty target when
			// it takes over f.
			apod((boost.bnu*)a, (boost.bnu*)f);
			return a;
		}

		internal unsafe static void apkb(boost.bnu* a)
		{
			// Forwards straight to apmx.
			apmx(a);
		}

		internal unsafe static boost.blq* apkc(std.bcd* a)
		{
			return (boost.blq*)(*(int*)a + 8);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool apkd(boost.signals2.detail.bjo* a, std.aqx* arg1, std.aqx* arg2)
		{
			int num = *(int*)arg1;
			int num2 = *(int*)arg2;
			// Same tag-then-offset-8 equivalence test as apjo.
			bool firstLess = num != num2 ? num < num2 : num == 1 && *(int*)((nint)arg1 + 8) < *(int*)((nint)arg2 + 8);
			if (firstLess)
			{
				return false;
			}
			bool secondLess = num2 != num ? num2 < num : num2 == 1 && *(int*)((nint)arg2 + 8) < *(int*)((nint)arg1 + 8);
			return !secondLess;
		}

		internal unsafe static std.bly* bstk(std.bcu* a)
		{
			return (std.bly*)((nint)a + 4);
		}

		internal unsafe static std.blz* bstl(std.bcu* a)
		{
			return (std.blz*)((nint)a + 4);
		}

		internal unsafe static void apkg(std.bcu* a)
		{
			*(int*)((nint)a + 4) = apyo((std.blz*)((nint)a + 4));
		}

		internal unsafe static std.blz* apkh(std.blz* a, std.blz* _Al)
		{
			return a;
		}

		internal unsafe static std.bmz* apki(std.bnw* a)
		{
			return (std.bmz*)a;
		}

		internal unsafe static std.bmz* bstt(std.bko* a)
		{
			return (std.bmz*)a;
		}

		internal unsafe static std.bcf* apkl(std.bko* a, std.bcf* b)
		{
			*(int*)b = *(int*)a;
			return b;
		}

		internal unsafe static std.bcd* apas(std.bko* a, std.bcd* b)
		{
			*(int*)b = *(int*)a;
			return b;
		}

		internal unsafe static std.bmz* apkn(std.bmz* a, std.bmz* _Al)
		{
			return a;
		}

		internal unsafe static std.bmk* apko(std.bmz* a, uint _Count)
		{
			// Same count limit and 16-byte element size as apjz.
			if (_Count > 268435455)
			{
				ajhi();
			}
			uint count = _Count * 16;
			void* value = ((count >= 4096) ? ajqv(count) : ((count == 0) ? null : @new(count)));
			return (std.bmk*)value;
		}

		[SpecialName]
		internal unsafe static boost.bnl* apkp(boost.bnl* a, boost.bnl* f)
		{
			*(int*)a = 0;
			// Same zero-then-apog pattern as apka.
			apog((boost.bny*)a, (boost.bny*)f);
			return a;
		}

		internal unsafe static void apkq(boost.bny* a)
		{
			apnc(a);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool apkr(std.bcg* a, std.bcg* _Right)
		{
			return *(int*)a == *(int*)_Right;
		}

		internal unsafe static std.bci* apgd(std.bci* a)
		{
			*(int*)a = 0;
			return a;
		}

		internal unsafe static boost.signals2.detail.bit.invocation_state* apkt(boost.bjq* a)
		{
			// Returns the first word as a pointer with no offset.
			return (boost.signals2.detail.bit.invocation_state*)(*(int*)a);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool apkw(boost.signals2.detail.bjp* a, std.aqx* arg1, std.aqx* arg2)
		{
			int num = *(int*)arg1;
			int num2 = *(int*)arg2;
			// Same equivalence test as apjo.
			bool firstLess = num != num2 ? num < num2 : num == 1 && *(int*)((nint)arg1 + 8) < *(int*)((nint)arg2 + 8);
			if (firstLess)
			{
				return false;
			}
			bool secondLess = num2 != num ? num2 < num : num2 == 1 && *(int*)((nint)arg2 + 8) < *(int*)((nint)arg1 + 8);
			return !secondLess;
		}

		internal unsafe static std.bma* bstm(std.bcw* a)
		{
			return (std.bma*)((nint)a + 4);
		}

		internal unsafe static std.bmb* bstn(std.bcw* a)
		{
			return (std.bmb*)((nint)a + 4);
		}

		internal unsafe static void apky(std.bcw* a)
		{
			*(int*)((nint)a + 4) = apyu((std.bmb*)((nint)a + 4));
		}

		internal unsafe static std.bmb* apkz(std.bmb* a, std.bmb* _Al)
		{
			return a;
		}

		internal unsafe static std.bnb* apla(std.boa* a)
		{
			return (std.bnb*)a;
		}

		internal unsafe static std.bnb* bstv(std.bkq* a)
		{
			return (std.bnb*)a;
		}

		internal unsafe static std.bci* aplc(std.bkq* a, std.bci* b)
		{
			*(int*)b = *(int*)a;
			return b;
		}

		internal unsafe static std.bcg* apbc(std.bkq* a, std.bcg* b)
		{
			*(int*)b = *(int*)a;
			return b;
		}

		internal unsafe static std.bnb* aple(std.bnb* a, std.bnb* _Al)
		{
			return a;
		}

		internal unsafe static std.bmn* aplf(std.bnb* a, uint _Count)
		{
			if (_Count > 268435455)
			{
				ajhi();
			}
			// Same sizing and allocation choice as apjz.
			uint count = _Count * 16;
			void* value = ((count >= 4096) ? ajqv(count) : ((count == 0) ? null : @new(count)));
			return (std.bmn*)value;
		}

		[SpecialName]
		internal unsafe static boost.bnj* aplg(boost.bnj* a, boost.bnj* f)
		{
			*(int*)a = 0;
			// Same zero-then-apom pattern as apka.
			apom((boost.boc*)a, (boost.boc*)f);
			return a;
		}

		internal unsafe static void aplh(boost.boc* a)
		{
			apni(a);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool apli(boost.signals2.detail.aqk* a, std.aqx* arg1, std.aqx* arg2)
		{
			int num = *(int*)arg1;
			int num2 = *(int*)arg2;
			// Same equivalence test as apjo.
			bool firstLess = num != num2 ? num < num2 : num == 1 && *(int*)((nint)arg1 + 8) < *(int*)((nint)arg2 + 8);
			if (firstLess)
			{
				return false;
			}
			bool secondLess = num2 != num ? num2 < num : num2 == 1 && *(int*)((nint)arg2 + 8) < *(int*)((nint)arg1 + 8);
			return !secondLess;
		}

		internal unsafe static void aplj(std.amy* a)
		{
			*(int*)((nint)a + 4) = amqy((std.asq*)((nint)a + 4));
		}

		[SpecialName]
		internal unsafe static boost.axh* apll(boost.axh* a, boost.axh* f)
		{
			*(int*)a = 0;
			// Same zero-then-apoo pattern as apka.
			apoo((boost.axq*)a, (boost.axq*)f);
			return a;
		}

		internal unsafe static void aplm(boost.axq* a)
		{
			apnk(a);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool apln(boost.signals2.detail.aqf* a, std.aqx* arg1, std.aqx* arg2)
		{
			int num = *(int*)arg1;
			int num2 = *(int*)arg2;
			// Same equivalence test as apjo.
			bool firstLess = num != num2 ? num < num2 : num == 1 && *(int*)((nint)arg1 + 8) < *(int*)((nint)arg2 + 8);
			if (firstLess)
			{
				return false;
			}
			bool secondLess = num2 != num ? num2 < num : num2 == 1 && *(int*)((nint)arg2 + 8) < *(int*)((nint)arg1 + 8);
			return !secondLess;
		}

		internal unsafe static void aplo(std.amz* a)
		{
			*(int*)((nint)a + 4) = amqv((std.asu*)((nint)a + 4));
		}

		[SpecialName]
		internal unsafe static boost.axg* aplq(boost.axg* a, boost.axg* f)
		{
			*(int*)a = 0;
			// Same zero-then-apop pattern as apka.
			apop((boost.axr*)a, (boost.axr*)f);
			return a;
		}

		internal unsafe static void aplr(boost.axr* a)
		{
			apnm(a);
		}

		internal unsafe static boost.bls* aplt(std.bcj* a)
		{
			return (boost.bls*)(*(int*)a + 8);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool aplu(boost.signals2.detail.bjs* a, std.aqx* arg1, std.aqx* arg2)
		{
			int num = *(int*)arg1;
			int num2 = *(int*)arg2;
			// Same equivalence test as apjo.
			bool firstLess = num != num2 ? num < num2 : num == 1 && *(int*)((nint)arg1 + 8) < *(int*)((nint)arg2 + 8);
			if (firstLess)
			{
				return false;
			}
			bool secondLess = num2 != num ? num2 < num : num2 == 1 && *(int*)((nint)arg2 + 8) < *(int*)((nint)arg1 + 8);
			return !secondLess;
		}

		internal unsafe static std.bmc* bsto(std.bcy* a)
		{
			return (std.bmc*)((nint)a + 4);
		}

		internal unsafe static std.bmd* bstp(std.bcy* a)
		{
			return (std.bmd*)((nint)a + 4);
		}

		internal unsafe static void aplx(std.bcy* a)
		{
			*(int*)((nint)a + 4) = apzb((std.bmd*)((nint)a + 4));
		}

		internal unsafe static std.bmd* aply(std.bmd* a, std.bmd* _Al)
		{
			return a;
		}

		internal unsafe static std.bnd* aplz(std.boe* a)
		{
			return (std.bnd*)a;
		}

		internal unsafe static std.bnd* bstx(std.bkr* a)
		{
			return (std.bnd*)a;
		}

		internal unsafe static std.bcl* apmc(std.bkr* a, std.bcl* b)
		{
			*(int*)b = *(int*)a;
			return b;
		}

		internal unsafe static std.bcj* apbw(std.bkr* a, std.bcj* b)
		{
			*(int*)b = *(int*)a;
			return b;
		}

		internal unsafe static std.bnd* apme(std.bnd* a, std.bnd* _Al)
		{
			return a;
		}

		internal unsafe static std.bmq* apmf(std.bnd* a, uint _Count)
		{
			if (_Count > 268435455)
			{
				ajhi();
			}
			// Same sizing and allocation choice as apjz.
			uint count = _Count * 16;
			void* value = ((count >= 4096) ? ajqv(count) : ((count == 0) ? null : @new(count)));
			return (std.bmq*)value;
		}

		[SpecialName]
		internal unsafe static boost.bnk* apmg(boost.bnk* a, boost.bnk* f)
		{
			*(int*)a = 0;
			// Same zero-then-apor pattern as apka.
			apor((boost.bog*)a, (boost.bog*)f);
			return a;
		}

		internal unsafe static void apmh(boost.bog* a)
		{
			apnr(a);
		}

		internal unsafe static void apmi(std.ano* a)
		{
			apnt(a);
		}

		internal unsafe static std.bkp* apcw(std.bkp* a)
		{
			*(int*)a = 0;
			return a;
		}

		internal unsafe static void apmk(std.boi* a)
		{
			// Reads the first word of a as a pointer.
			std.ano* a2 = (std.ano*)(*(int*)a);
			// apnt is called only when that pointer is non-zero, so an empty holder needs no
			// further work.
			if ((uint)a2 != 0u)
			{
				apnt(a2);
			}
		}

		internal unsafe static std.bmv* apml(std.bmv* _Val)
		{
			return _Val;
		}

		internal unsafe static std.bmu* apmm(std.bmu* _Val)
		{
			return _Val;
		}

		internal unsafe static std.bmt* apmn(std.bmt* _Val)
		{
			return _Val;
		}

		internal unsafe static std.bms* apmo(std.bms* _Val)
		{
			return _Val;
		}

		internal unsafe static std.bms* apmp(std.bmp* a)
		{
			// Same 16-byte step past the stored pointer as apiu.
			return (std.bms*)(*(int*)a + 16);
		}

		internal unsafe static std.bmt* apmq(std.bmm* a)
		{
			return (std.bmt*)(*(int*)a + 16);
		}

		internal unsafe static std.bmu* apmr(std.bmj* a)
		{
			return (std.bmu*)(*(int*)a + 16);
		}

		internal unsafe static std.bmv* apms(std.bmg* a)
		{
			return (std.bmv*)(*(int*)a + 16);
		}

		internal unsafe static std.aqx* apmt(boost.signals2.detail.blt* a)
		{
			// No dereference: the address 36 bytes into a itself.
			return (std.aqx*)((nint)a + 36);
		}

		internal unsafe static std.blx* bstq(std.bmw* a)
		{
			return (std.blx*)a;
		}

		internal unsafe static std.bmx* bsty(std.bns* a)
		{
			return (std.bmx*)a;
		}

		internal unsafe static std.bbu* apmw(std.bkn* a, std.bbu* b, std.bmh* _Where)
		{
			*(int*)b = (int)_Where;
			return b;
		}

		[SpecialName]
		internal unsafe static boost.bnu* apmy(boost.bnu* a, boost.bnu* f)
		{
			*(int*)a = 0;
			// Zeroes the first word, then lets apod fill a from f, as apka does through a cast.
			apod(a, f);
			return a;
		}

		internal unsafe static std.blz* bsts(std.bmy* a)
		{
			return (std.blz*)a;
		}

		internal unsafe static std.bmz* bstz(std.bnw* a)
		{
			return (std.bmz*)a;
		}

		internal unsafe static std.bbw* apnb(std.bko* a, std.bbw* b, std.bmk* _Where)
		{
			*(int*)b = (int)_Where;
			return b;
		}

		[SpecialName]
		internal unsafe static boost.bny* apnd(boost.bny* a, boost.bny* f)
		{
			*(int*)a = 0;
			// Zeroes the first word, then lets apog fill a from f.
			apog(a, f);
			return a;
		}

		internal unsafe static boost.blr* apne(std.bkp* a)
		{
			return (boost.blr*)(*(int*)a + 8);
		}

		internal unsafe static std.bmb* bstu(std.bna* a)
		{
			return (std.bmb*)a;
		}

		internal unsafe static std.bnb* bsua(std.boa* a)
		{
			return (std.bnb*)a;
		}

		internal unsafe static std.bkp* apnh(std.bkq* a, std.bkp* b, std.bmn* _Where)
		{
			*(int*)b = (int)_Where;
			return b;
		}

		[SpecialName]
		internal unsafe static boost.boc* apnj(boost.boc* a, boost.boc* f)
		{
			*(int*)a = 0;
			// Zeroes the first word, then lets apom fill a from f.
			apom(a, f);
			return a;
		}

		[SpecialName]
		internal unsafe static boost.axq* apnl(boost.axq* a, boost.axq* f)
		{
			*(int*)a = 0;
			// Zeroes the first word, then lets apoo fill a from f.
			apoo(a, f);
			return a;
		}

		[SpecialName]
		internal unsafe static boost.axr* apnn(boost.axr* a, boost.axr* f)
		{
			*(int*)a = 0;
			// Zeroes the first word, then lets apop fill a from f.
			apop(a, f);
			return a;
		}

		internal unsafe static std.bmd* bstw(std.bnc* a)
		{
			return (std.bmd*)a;
		}

		internal unsafe static std.bnd* bsub(std.boe* a)
		{
			return (std.bnd*)a;
		}

		internal unsafe static std.bby* apnq(std.bkr* a, std.bby* b, std.bmq* _Where)
		{
			*(int*)b = (int)_Where;
			return b;
		}

		[SpecialName]
		internal unsafe static boost.bog* apns(boost.bog* a, boost.bog* f)
		{
			*(int*)a = 0;
			// Zeroes the first word, then lets apor fill a from f.
			apor(a, f);
			return a;
		}

		internal unsafe static std.apz* bssr(std.ano* a)
		{
			return (std.apz*)a;
		}

		internal unsafe static void apnu(std.ano* a, uint _Newcapacity)
		{
			// Allocates room for _Newcapacity 12-byte elements through apou, which checks the
			// count and may return null for zero.
			boost.anc* ptr = apou(bssr(a), _Newcapacity);
			*(int*)a = (int)ptr;
			*(int*)((nint)a + 4) = (int)ptr;
			*(int*)((nint)a + 8) = (int)((long)(int)_Newcapacity * 12L + (nint)ptr);
		}

		internal unsafe static std.apz* apnv(std.apz* a, std.apz* _Al)
		{
			return a;
		}

		internal unsafe static void apoc(std.bmi* a, std.bmh* _Ptr)
		{
		}

		internal unsafe static boost.detail.function.boq* apoe(boost.bnu* a)
		{
			// Masking with -2 clears bit 0 of the stored word before it is used as a pointer, so
			// 4097 yields 4096 and an even value is unchanged.
			return (boost.detail.function.boq*)(*(int*)a & -2);
		}

		internal unsafe static void apof(std.bml* a, std.bmk* _Ptr)
		{
		}

		internal unsafe static boost.detail.function.bop* apoh(boost.bny* a)
		{
			// Same bit-0 masking as apoe.
			return (boost.detail.function.bop*)(*(int*)a & -2);
		}

		internal unsafe static boost.blr* apoi(std.bcg* a)
		{
			return (boost.blr*)(*(int*)a + 8);
		}

		internal unsafe static boost.detail.function.boo* apon(boost.boc* a)
		{
			// Same bit-0 masking as apoe.
			return (boost.detail.function.boo*)(*(int*)a & -2);
		}

		internal unsafe static void apoq(std.bmr* a, std.bmq* _Ptr)
		{
		}

		internal unsafe static boost.detail.function.bon* apos(boost.bog* a)
		{
			// Same bit-0 masking as apoe.
			return (boost.detail.function.bon*)(*(int*)a & -2);
		}

		internal unsafe static std.apz* bssw(std.aqv* a)
		{
			return (std.apz*)a;
		}

		internal unsafe static boost.anc* apou(std.apz* a, uint _Count)
		{
			// 357913941 is the largest count whose product with 12 fits in a uint (357913941 × 12
			// = 4294967292); larger counts go to ajhi first.
			if (_Count > 357913941)
			{
				ajhi();
			}
			uint count = _Count * 12;
			// Sizes of 4096 bytes or more go to ajqv, smaller non-zero sizes go to @new, and zero
			// gives null.
			void* value = ((count >= 4096) ? ajqv(count) : ((count == 0) ? null : @new(count)));
			return (boost.anc*)value;
		}

		internal unsafe static void apox(std.bmo* a, std.bmn* _Ptr)
		{
		}

		internal unsafe static uint apoz(boost.date_time.afs* ymd)
		{
			// The record holds the year as a ushort at offset 0, the month at offset 2 and the day
			// as a ushort at offset 4.
			boost.gregorian.greg_month* ptr = (boost.gregorian.greg_month*)((nint)ymd + 2);
			// This is the standard Gregorian-to-Julian-day-number formula; for January num is (14
			// - 1) / 12 = 1, and from March on it is 0.
			ushort num = (ushort)((14 - (uint)bscw(ptr)) / 12);
			// For 2000-01-01, num2 = 2000 - 1 + 4800 = 6799.
			ushort num2 = (ushort)((uint)(*(ushort*)ymd) - (uint)num + 4800);
			// For January, num3 = 12 + 1 - 3 = 10, so the year is counted from March and leap days
			// fall at the end.
			ushort num3 = (ushort)((uint)(num * (byte)12) + (uint)bscw(ptr) - 3);
			// Tracing 2000-01-01: 1 + 1532/5 (306) + 6799/400 (16) - 6799/100 (67) + 2481635 +
			// 6799>>2 (1699) = 2483590, and minus 32045 gives 2451545.
			return (uint)(*(ushort*)((nint)ymd + 4) + (long)(((num3 * 153 + 2) / 5 + num2 / 400 - num2 / 100 + 365 * num2 + (num2 >> 2)))) - 32045u;
		}

		internal static int appd(int x)
		{
			int result;
			// Absolute value; in an unchecked context negating int.MinValue wraps and returns
			// int.MinValue.
			if (x >= 0)
			{
				result = x;
			}
			else
			{
				result = -x;
			}
			return result;
		}

		internal unsafe static boost.ben* apph(std.bbd* _It)
		{
			return (boost.ben*)(*(int*)_It);
		}

		internal unsafe static boost.ben* appi(std.bbd* _It)
		{
			return (boost.ben*)(*(int*)_It);
		}

		internal static uint appk(int v)
		{
			// Reinterprets the bits without range checks, so -1 becomes 4294967295.
			return (uint)v;
		}

		internal unsafe static uint appz(boost.unordered.bgq* a, int* key)
		{
			// Forwards to aqfo with the key pointer and returns its uint result.
			return aqfo((boost.unordered.detail.bqh*)a, key);
		}

		internal unsafe static void apqa(boost.unordered.bgq* a)
		{
			// Forwards to aqfr.
			aqfr((boost.unordered.detail.bsg*)a);
		}

		internal unsafe static boost.unordered.iterator_detail.bgl* apqb(boost.unordered.bgq* a, boost.unordered.iterator_detail.bgl* b, int* key)
		{
			// aqfq writes its result into b, which is then returned.
			aqfq((boost.unordered.detail.bsg*)a, b, key);
			return b;
		}

		internal unsafe static void apqc(IExecutionContext* context)
		{
		}

		internal unsafe static boost.bge* apqm(boost.bge* a, boost._bi.bbo f, int unused)
		{
			// The binder is copied to a local before the first word of a is zeroed and arkw fills
			// a from it.
			boost._bi.bbo binder = f;
			*(int*)a = 0;
			arkw((boost.bhc*)a, binder);
			return a;
		}

		internal unsafe static std.boy* apqv(std.boy* _Val)
		{
			return _Val;
		}

		internal unsafe static std.blu* apqw(std.blu* a, std._Zero_then_variadic_args_t _0)
		{
			*(int*)a = 0;
			*(int*)((nint)a + 4) = 0;
			*(int*)((nint)a + 8) = 0;
			return a;
		}

		internal unsafe static std.bgh* apqz(std.bgh* t)
		{
			return t;
		}

		internal unsafe static std.bgr* apra(boost.unordered.bgq* a, std.bgr* b, std.bgh* c)
		{
			// c is passed twice, once as the int key and once as the whole value, so the key must
			// be the first int of c.
			arli((boost.unordered.detail.bqh*)a, b, (int*)c, c);
			return b;
		}

		internal unsafe static std.blv* aprb(std.blv* a, std._Zero_then_variadic_args_t _0)
		{
			*(int*)a = 0;
			*(int*)((nint)a + 4) = 0;
			*(int*)((nint)a + 8) = 0;
			return a;
		}

		internal unsafe static std.tk* aprc(std.tk* a, std._Zero_then_variadic_args_t _0)
		{
			*(int*)a = 0;
			*(int*)((nint)a + 4) = 0;
			*(int*)((nint)a + 8) = 0;
			return a;
		}

		internal unsafe static boost.anc* aprq(boost.anc* _Ptr)
		{
			return _Ptr;
		}

		internal unsafe static std.bpa* aprs(std.bpa* _Val)
		{
			return _Val;
		}

		internal unsafe static boost.ben* apru(boost.ben* _Arg)
		{
			return _Arg;
		}

		internal unsafe static boost.ben* aprv(boost.ben* _Ptr)
		{
			return _Ptr;
		}

		internal unsafe static std.bkx* apry(std.bkx* a, std._Zero_then_variadic_args_t _0)
		{
			*(int*)a = 0;
			*(int*)((nint)a + 4) = 0;
			*(int*)((nint)a + 8) = 0;
			return a;
		}

		internal unsafe static void aprz(StoredExpressionRecord** _Left, StoredExpressionRecord** _Right)
		{
			// Swaps the two pointers through a temporary; apsc and apsd do the same for other
			// pointer types.
			StoredExpressionRecord* ptr = *_Left;
			*_Left = *_Right;
			*_Right = ptr;
		}

		internal unsafe static std.bip* apsa(std.bip* _Val)
		{
			return _Val;
		}

		internal unsafe static std.bpe* apsb(std.bpe* a, std._One_then_variadic_args_t _0, std.apq* _Val1, std._Zero_then_variadic_args_t* _Unnamed_1)
		{
			*(int*)a = 0;
			*(int*)((nint)a + 4) = 0;
			return a;
		}

		internal unsafe static void apsc(ScriptContext** _Left, ScriptContext** _Right)
		{
			ScriptContext* ptr = *_Left;
			*_Left = *_Right;
			*_Right = ptr;
		}

		internal unsafe static void apsd(IScriptObject** _Left, IScriptObject** _Right)
		{
			IScriptObject* ptr = *_Left;
			*_Left = *_Right;
			*_Right = ptr;
		}

		internal unsafe static void apse(boost.signals2.detail.atv* a, boost.signals2.aqh* combiner, boost.signals2.detail.bbt first, boost.signals2.detail.bbt last)
		{
			// Hands the combiner and the iterator range to aqrr; a is not used.
			aqrr(combiner, first, last);
		}

		internal unsafe static void apsh(boost.signals2.detail.atv* a, boost.signals2.aqh* combiner, boost.signals2.detail.bbv first, boost.signals2.detail.bbv last)
		{
			// Hands the combiner and the iterator range to aqru; a is not used.
			aqru(combiner, first, last);
		}

		internal unsafe static void apsk(boost.signals2.detail.atv* a, boost.signals2.aqh* combiner, boost.signals2.detail.bbx first, boost.signals2.detail.bbx last)
		{
			// Hands the combiner and the iterator range to aqrx; a is not used.
			aqrx(combiner, first, last);
		}

		internal unsafe static void apsm(boost.anc* a, boost.detail.variant.destroyer* visitor)
		{
			// The first word is a signed index; a negative value is stored as -1 minus the index.
			int num = *(int*)a;
			int num2;
			if ((byte)((num < 0) ? 1 : 0) != 0)
			{
				// Decoding maps -1 to 0 and -3 to 2, while values of 0 or more are used as they
				// stand.
				num2 = -1 - num;
			}
			else
			{
				num2 = num;
			}
			boost.anc.has_fallback_type_ hasFallbackType = default;
			boost.mpl.gy step = default;
			// armt receives both the raw and the decoded index, the visitor, and the storage that
			// starts 4 bytes into a.
			armt(num, num2, visitor, (void*)((nint)a + 4), step, hasFallbackType, 0, 0);
		}
}
