/*
 * Builds, reads and tears down native objects that live in raw memory: Win32 events, semaphores
 * and critical sections, mutex and lock holders, date and time values, shared-count holders,
 * vectors, iterators and an interpreter wrapper. Each helper takes a pointer to the object and
 * reads or writes fixed byte offsets, storing pointers as 4-byte ints. Any helpers that touch the
 * same type must therefore agree on its layout. Most construct helpers return the pointer they
 * were given, and most destroy helpers forward to routines elsewhere in Module1. Every Interpreter
 * helper loads the implementation pointer that ConstructInterpreter stores at offset 0, so
 * ConstructInterpreter must run before any of them.
 */
using System;
using System.Runtime.InteropServices;
using Mivetix;

internal partial class Module1
{
    /// <summary>
    /// Ignores the method argument and hands back the holder unchanged, so the holder's memory is
    /// left exactly as the caller prepared it.
    /// </summary>
    internal static unsafe boost.detail.sp_any_pointer* InitSpAnyPointer(boost.detail.sp_any_pointer* a, Method* A_0) => a;

    /// <summary>
    /// The int at offset 4 acts as a write cursor: anzv builds the argument there, then the cursor
    /// moves 88 bytes, so three calls place arguments at cursor, cursor+88 and cursor+176. The
    /// cursor advances only after anzv returns, so a throw from anzv leaves it where it was.
    /// </summary>
    internal static unsafe void EmplaceToolMethodArgument(std.bas* a , ToolMethodArgument* b)
    {
        anzv(*(int*) ((nint) a + 4), b);
        var addr0 = (nint) a + 4;
        *((int*) addr0) = *((int*) addr0) + 88;
    }

    /// <summary>
    /// Returns null whatever holder is passed, so any caller asking for the deleter gets none.
    /// </summary>
    internal static unsafe void* GetUntypedDeleter(boost.detail.bat* a) => null;

    /// <summary>
    /// Returns null for every holder and type_info pair; the type is never compared.
    /// </summary>
    internal static unsafe void* GetDeleter(boost.detail.bat* a, type_info* A_0) => null;

    internal static unsafe ToolMethodArgument* ForwardToolMethodArgument(ToolMethodArgument* _Arg) => _Arg;

    /// <summary>
    /// The first argument is ignored; construction is left entirely to anzv with the destination
    /// and source.
    /// </summary>
    internal static unsafe void ConstructToolMethodArgument(std.bak* __unnamed000, ToolMethodArgument* _Ptr, ToolMethodArgument* a) => anzv(_Ptr, a);

    internal static unsafe void* ToolMethodArgumentAddress(ToolMethodArgument* _It) => _It;

    /// <summary>
    /// Placement form: the size is ignored and the given address comes back unchanged, so the
    /// object is built in storage the caller already owns.
    /// </summary>
    internal static unsafe void* @new(uint __unnamed000, void* _Where, dw.__clr_placement_new_t __unnamed002) => _Where;

    /// <summary>
    /// Matching placement delete frees nothing, because the storage belongs to whoever supplied it
    /// to the placement new above.
    /// </summary>
    internal static unsafe void delete(void* A_0, void* A_1, dw.__clr_placement_new_t A_2)
    {
    }

    internal static long MinInt64Value() => long.MinValue;

    internal static long MaxInt64Value() => long.MaxValue;

    internal static uint ZeroUInt32() => 0;

    /// <summary>
    /// Converts a 64-bit time value into broken-down UTC fields through the C runtime's _gmtime64.
    /// </summary>
    internal static unsafe tm* GmTime64(long* _Time) => _gmtime64(_Time);

    /// <summary>
    /// Passes the stream state and the two constants to bscu, then returns the same stream so the
    /// call can sit in a chain of stream operations.
    /// </summary>
    internal static unsafe std.ios_base* HexManipulator(std.ios_base* _Iosbase)
    {
       bscu(_Iosbase, 2048, 3584);
       return _Iosbase;
    }

    /// <summary>
    /// Stores the string pointer's address as a 4-byte int in the first field; the characters
    /// themselves are not copied, so the string must outlive the holder.
    /// </summary>
    internal static unsafe boost.rq* InitRqHolder(boost.rq* a, sbyte* v)
    {
        *(int*) a = (int) v;
        return a;
    }

    internal static unsafe boost.rl* InitRlHolder(boost.rl* a, sbyte* v)
    {
        *(int*) a = (int) v;
        return a;
    }

    /// <summary>
    /// Same single-field layout as the two holders above, but the stored value is a plain int
    /// rather than an address.
    /// </summary>
    internal static unsafe boost.ri* InitRiHolder(boost.ri* a, int v)
    {
        *(int*) a = v;
        return a;
    }

    internal static unsafe void EmptyCallback(void* A_0, void* A_1)
    {

    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AlwaysTrue() => true;

    /// <summary>
    /// The day field holds 1 until aorj is given the requested day, so the object already has a
    /// value before aorj runs. GregDayValue reads that same 16-bit field back.
    /// </summary>
    internal static unsafe boost.gregorian.greg_day* ConstructGregDay(boost.gregorian.greg_day* a , ushort day_of_month)
    {
        *(short*) a = 1;
        aorj((boost.CV.agm*) a, day_of_month);
        return a;
    }

    internal static unsafe ushort GregDayValue(boost.gregorian.greg_day* a) => *(ushort*) a;

    /// <summary>
    /// Seeds the 16-bit year field with 1400 before aorh receives the requested year, mirroring how
    /// ConstructGregDay seeds its field with 1 first.
    /// </summary>
    internal static unsafe boost.gregorian.greg_year* ConstructGregYear(boost.gregorian.greg_year* a , ushort year)
    {
       *(short*) a = 1400;
       aorh((boost.CV.agl*) a, year);
       return a;
    }

    internal static unsafe ushort GregYearValue(boost.gregorian.greg_year* a) => *(ushort*) a;

    /// <summary>
    /// A zero in the single field means no weak count is held, and that is the state MoveWeakCount
    /// leaves behind in its source.
    /// </summary>
    internal static unsafe boost.detail.weak_count* ConstructWeakCount(boost.detail.weak_count* a)
    {
        *(int*) a = 0;
        return a;
    }

    /// <summary>
    /// The source is zeroed after its value is copied, so only the destination holds the count and
    /// a later release of the source finds nothing to release.
    /// </summary>
    internal static unsafe boost.detail.weak_count* MoveWeakCount(boost.detail.weak_count* a , boost.detail.weak_count* r)
    {
        *(int*) a = *(int*) r;
        *(int*) r = 0;
        return a;
    }

    /// <summary>
    /// Reads the date's first 4 bytes as an unsigned day number; a stored -1 would read back as
    /// 4294967295.
    /// </summary>
    internal static unsafe uint DateDayNumber(boost.gregorian.date* a) => (uint) (*(int*) a);

    /// <summary>
    /// The whole duration is one 64-bit tick count, and aoqw folds hour, minute, second and
    /// fraction into that count.
    /// </summary>
    internal static unsafe boost.posix_time.time_duration* ConstructTimeDuration(boost.posix_time.time_duration* a , int hour, int min, int sec, long fs)
    {
        *(long*) a = aoqw(hour, min, sec, fs);
        return a;
    }

    /// <summary>
    /// Special values are encoded as reserved 64-bit tick counts at or next to the ends of the long
    /// range, so ordinary durations built from hours and seconds sit between them.
    /// </summary>
    internal static unsafe boost.posix_time.time_duration* ConstructTimeDuration(boost.posix_time.time_duration* a , boost.date_time.special_values sv)
    {
        switch (sv)
        {
        // not_a_date_time and the default branch write the same value, so an unrecognized special
        // value is stored as not_a_date_time.
        case boost.date_time.special_values.not_a_date_time: 
            *(long*) a = 9223372036854775806;
            break;
        case boost.date_time.special_values.neg_infin: 
            *(long*) a = long.MinValue;
            break;
        case boost.date_time.special_values.pos_infin: 
            *(long*) a = long.MaxValue;
            break;
        case boost.date_time.special_values.min_date_time: 
            *(long*) a = -9223372036854775807;
            break;
        case boost.date_time.special_values.max_date_time: 
            *(long*) a = 9223372036854775805;
            break;
        default: 
            *(long*) a = 9223372036854775806;
            break;
        }
        return a;
    }

    /// <summary>
    /// Fills the caller's FILETIME with the current system time in UTC, counted in 100-nanosecond
    /// intervals.
    /// </summary>
    internal static unsafe void GetSystemFileTime(_FILETIME* ft) => GetSystemTimeAsFileTime(ft);

    internal static unsafe void InitializeFirstCategory()
    {
        // Each of the three initializers stores a call result in its own static field; the first
        // two both use bsbq, while the third uses bsbr.
        aaaw = bsbq();
    }

    internal static unsafe void InitializeSecondCategory()
    {
        zhx = bsbq();
    }

    internal static unsafe void InitializeThirdCategory()
    {
        zpl = bsbr();
    }

    /// <summary>
    /// Layout is the 4-byte error value at offset 0 and the category address at offset 4; the
    /// category is referenced, not copied.
    /// </summary>
    internal static unsafe boost.system.error_code* ConstructErrorCode(boost.system.error_code* a, int val, boost.system.error_category* cat)
    {
        *(int*) a = val;
        var addr0 = (nint) a + 4;
        *(int*) addr0 = (int) cat;
        return a;
    }

    internal static unsafe void* CreateWin32Event(sbyte* mutex_name, boost.detail.win32.event_type type, boost.detail.win32.initial_event_state state)
    {
        // Passes no security attributes. The event type's integer value becomes the manual-reset
        // flag, the initial state becomes the initial-signaled flag, and a null name creates an
        // unnamed event.
        return CreateEventA(null, (int) type, (int) state, mutex_name);
    }

    /// <summary>
    /// Creates an unnamed semaphore with default security; Win32 rejects an initial count that is
    /// below zero or above max_count.
    /// </summary>
    internal static unsafe void* CreateWin32Semaphore(int initial_count, int max_count) => CreateSemaphoreA(null, initial_count, max_count, null);

    internal static unsafe void FreeHeapMemory(void* heap_memory)
    {
        // The block must have come from the process's default heap, since it is always handed back
        // to GetProcessHeap's heap with no flags.
        HeapFree(GetProcessHeap(), 0, heap_memory);
    }

    /// <summary>
    /// Offset 4 holds the counter object's address; zero means the holder is empty and nothing is
    /// released, while any other value is passed to ajiz. Every ReleaseSharedCount overload below
    /// uses this same layout and test.
    /// </summary>
    internal static unsafe void ReleaseSharedCount(boost.bek* a)
    {
        var b = (uint) (*(int*) ((nint) a + 4));
        if (b != 0)
        {
            ajiz(b);
        }
    }

    internal static unsafe void ReleaseSharedCount(boost.bel* a)
    {
        var b = (uint) (*(int*) ((nint) a + 4));
        if (b != 0)
        {
            ajiz(b);
        }
    }

    /// <summary>
    /// Timeout layout: a 64-bit zero at offset 0, a 64-bit -1 at offset 8, a flag byte set to 1 at
    /// offset 16, and a ptime at offset 24 filled by aobg.
    /// </summary>
    internal static unsafe boost.detail.timeout* ConstructTimeout(boost.detail.timeout* a)
    {
        *(long*) a = 0;
        *(long*) ((nint) a + 8) = -1;
        *(sbyte*) ((nint) a + 16) = 1;
        aobg((boost.posix_time.ptime*) ((nint) a + 24));
        return a;
    }

    /// <summary>
    /// The sentinel argument is ignored, so this overload produces exactly the same fields as the
    /// one above.
    /// </summary>
    internal static unsafe boost.detail.timeout* ConstructTimeout(boost.detail.timeout* a, boost.detail.timeout.sentinel_type A_0)
    {
        *(long*) a = 0;
        *(long*) ((nint) a + 8) = -1;
        *(sbyte*) ((nint) a + 16) = 1;
        aobg((boost.posix_time.ptime*) ((nint) a + 24));
        return a;
    }

    /// <summary>
    /// Both 4-byte fields start at zero; ConstructMutex writes the same two zeros, which lets
    /// ConstructLockGuard treat a boost.mutex as a basic_timed_mutex.
    /// </summary>
    internal static unsafe void InitializeTimedMutex(boost.detail.basic_timed_mutex* a)
    {
        *(int*) a = 0;
        var addr0 = (nint) a + 4;
        *(int*) addr0 = 0;
    }

    /// <summary>
    /// The result inverts bsdd's answer for bit 31 of the first field, so true comes back exactly
    /// when bsdd returns false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TryLockTimedMutex(boost.detail.basic_timed_mutex* a) => !bsdd((int*) a, 31);

    internal static unsafe boost.mutex* ConstructMutex(boost.mutex* a)
    {
        *(int*) a = 0;
        *(int*) ((nint) a + 4) = 0;
        return a;
    }

    /// <summary>
    /// The notified flag at offset 12 is set before the semaphore is released, so it is already set
    /// by the time a released waiter can run. IsCvEntryNotified reads the same byte.
    /// </summary>
    internal static unsafe void ReleaseCvEntry(boost.detail.basic_cv_list_entry* a, uint count_to_release)
    {
        *(sbyte*) ((nint) a + 12) = 1;
        // The handle at offset 0 is the semaphore; count_to_release is converted to int, so counts
        // above int.MaxValue become negative.
        ReleaseSemaphore(bscz((boost.detail.win32.handle_manager*) a), (int) count_to_release, null);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsCvEntryNotified(boost.detail.basic_cv_list_entry* a) => (*((byte*) a + 12)) != 0;

    /// <summary>
    /// Waits on the entry's semaphore at offset 0; bsdk decides the result from the given timeout.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool WaitCvEntry(boost.detail.basic_cv_list_entry* a, boost.detail.timeout abs_time) => bsdk(bscz((boost.detail.win32.handle_manager*) a), abs_time);

    /// <summary>
    /// Polls the second handle, at offset 4: a zero timeout means the call never blocks, and only
    /// WAIT_OBJECT_0 (0) counts as woken. The final 0 makes the wait non-alertable.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsCvEntryWoken(boost.detail.basic_cv_list_entry* a) => WaitForSingleObjectEx(bscz((boost.detail.win32.handle_manager*) ((nint) a + 4)), 
                                                                                                    0, 
                                                                                                    0) == 0;

    /// <summary>
    /// The entry manager holds only the entry's address at offset 0.
    /// </summary>
    internal static unsafe boost.detail.basic_cv_list_entry* GetCvListEntry(boost.detail.basic_condition_variable.entry_manager* a) => (boost.detail.basic_cv_list_entry*) *(int*) a;

    internal static unsafe boost.condition_variable_any* ConstructConditionVariableAny(boost.condition_variable_any* a)
    {
        aodb((boost.detail.basic_condition_variable*) a);
        return a;
    }

    internal static unsafe boost._bi.list0* Identity(boost._bi.list0* a) => a;

    /// <summary>
    /// The holder is ignored and the int is reinterpreted, so negative inputs wrap: -1 becomes
    /// 4294967295.
    /// </summary>
    internal static unsafe uint ToUInt32Value(boost.xj* a, int v) => (uint) v;

    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe boost.thread.id* AssignThreadId(boost.thread.id* a, boost.thread.id* other)
    {
        *(int*) a = *(int*) other;
        return a;
    }

    /// <summary>
    /// Same empty-holder test as ReleaseSharedCount, but a nonzero count at offset 4 goes to aoaq
    /// instead of ajiz.
    /// </summary>
    internal static unsafe void ReleaseDetachedCount(boost.detail.ber* a)
    {
        var b = (uint) (*(int*) ((nint) a + 4));
        if (b != 0)
        {
            aoaq(b);
        }
    }

    internal static unsafe std.beu* ConstructEmpty(std.beu* a)
    {
        *(int*) a = 0;
        *(int*) ((nint) a + 4) = 0;
        return a;
    }

    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe boost.thread_detail.default_barrier_reseter* AssignDefaultBarrierReseter(boost.thread_detail.default_barrier_reseter* a, boost.thread_detail.default_barrier_reseter* other)
    {
        *(int*) a = *(int*) other;
        return a;
    }

    /// <summary>
    /// Copies both 4-byte fields, whereas the default reseter above copies only one.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe boost.thread_detail.void_fct_ptr_barrier_reseter* AssignVoidFctPtrBarrierReseter(boost.thread_detail.void_fct_ptr_barrier_reseter* a, boost.thread_detail.void_fct_ptr_barrier_reseter* other)
    {
        *(int*) a = *(int*) other;
        *(int*) ((nint) a + 4) = *(int*) ((nint) other + 4);
        return a;
    }

    internal static unsafe void ReleaseSharedCount(boost.bev* a)
    {
        var b = (uint) (*(int*) ((nint) a + 4));
        if (b != 0)
        {
            ajiz(b);
        }
    }

    /// <summary>
    /// Works on the member at offset 80: aomp runs first and bsbw second, on the same address.
    /// </summary>
    internal static unsafe void DestroyKn(std.kn* a)
    {
        var addr0 = (std.kn*) ((nint) a + 80);
        aomp(addr0);
        bsbw((std.jv*) addr0);
    }

    internal static unsafe void ReleaseSharedCount(boost.bfa* a)
    {
        var b = (uint) (*(int*) ((nint) a + 4));
        if (b != 0)
        {
            ajiz(b);
        }
    }

    internal static unsafe void ReleaseSharedCount(boost.exception_ptr* a)
    {
        var b = (uint) (*(int*) ((nint) a + 4));
        if (b != 0)
        {
            ajiz(b);
        }
    }

    internal static unsafe void DestroyConditionVariableAny(boost.condition_variable_any* a) => aodc((boost.detail.basic_condition_variable*) a);

    internal static unsafe void ReleaseSharedCount(boost.bfj* a)
    {
        var b = (uint) (*(int*) ((nint) a + 4));
        if (b != 0)
        {
            ajiz(b);
        }
    }

    /// <summary>
    /// The result kind goes in the first 4 bytes and the value is built at offset 8 by ajli; bytes
    /// 4 to 7 are not written.
    /// </summary>
    internal static unsafe EvaluateResult* ConstructEvaluateResult(EvaluateResult* a, EvaluateResultType.Type result, boost.gx* value)
    {
        *(int*) a = (int) result;
        ajli((boost.gx*) ((nint) a + 8), value);
        return a;
    }

    /// <summary>
    /// Layout is the result kind at offset 0 and the expression id at offset 4.
    /// </summary>
    internal static unsafe StoreExpressionResult* ConstructStoreExpressionResult(StoreExpressionResult* a, StoreExpressionResultType.Type result, int id)
    {
        *(int*) a = (int) result;
        *(int*) ((nint) a + 4) = id;
        return a;
    }

    internal static unsafe void DestroyConnection(boost.signals2.connection* a) => allv((boost.ans*) a);

    /// <summary>
    /// The signals mutex is laid out as a Win32 critical section and must be torn down by
    /// DestroySignalsMutex before its memory is reused.
    /// </summary>
    internal static unsafe boost.signals2.mutex* ConstructSignalsMutex(boost.signals2.mutex* a)
    {
        InitializeCriticalSection((_RTL_CRITICAL_SECTION*) a);
        return a;
    }

    internal static unsafe void DestroySignalsMutex(boost.signals2.mutex* a)
    {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*) a);
    }

    /// <summary>
    /// A statement starts with -1 in its first field; the script tree and parent statement
    /// constructors below begin the same way.
    /// </summary>
    internal static unsafe AST.BaseStatement* ConstructBaseStatement(AST.BaseStatement* a)
    {
        *(int*) a = -1;
        return a;
    }

    /// <summary>
    /// Allocates 160 bytes for the implementation and constructs it with aogl. If aogl throws, the
    /// finally block frees the block, because constructed is still false; if the allocation
    /// returned null, aogl is skipped and null is stored.
    /// </summary>
    internal static unsafe Interpreter* ConstructInterpreter(Interpreter* a)
    {
        var b = (Interpreter.Impl*) @new(160u);
        var constructed = false;
        Interpreter.Impl* c;
        try
        {
            c = b != null ? aogl(b) : null;
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*) b, 160u);
            }
        }

        *(int*) a = (int) c;
        // By this point the implementation address is stored at offset 0, where every Interpreter
        // helper below reads it.
        return a;
    }

    internal static unsafe void InterpreterAddTool(Interpreter* a, boost.bfm* tool)
    {
        aogx(*(int*) a, tool);
    }

    internal static unsafe void ReleaseSharedCount(boost.bfn* a)
    {
        var b = (uint) (*(int*) ((nint) a + 4));
        if (b != 0)
        {
            ajiz(b);
        }
    }

    internal static unsafe void InterpreterAddTools(Interpreter* a, std.bfo* tools)
    {
        aogy(*(int*) a, tools);
    }

    internal static unsafe void ReleaseSharedCount(boost.bfp* a)
    {
        var b = (uint) (*(int*) ((nint) a + 4));
        if (b != 0)
        {
            ajiz(b);
        }
    }

    /// <summary>
    /// This and the following Interpreter helpers hold no logic of their own: each loads the
    /// implementation address from offset 0 and forwards its arguments to its aoh or aoi routine.
    /// </summary>
    internal static unsafe State.Type InterpreterGetState(Interpreter* a) => aohk(*(int*) a);

    /// <summary>
    /// aohr writes its result into the caller-supplied storage b, and b is returned so the caller
    /// can use it directly.
    /// </summary>
    internal static unsafe StoreExpressionResult* InterpreterStoreExpression(Interpreter* a, StoreExpressionResult* b, std.hv* expression)
    {
         aohr(*(int*) a, b, expression);
         return b;
    }

    internal static unsafe void InterpreterRemoveStoredExpression(Interpreter* a, int id)
    {
        aohv(*(int*) a, id);
    }

    internal static unsafe void InterpreterClear(Interpreter* a)
    {
        aohw(*(int*) a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool InterpreterStep(Interpreter* a) => aohx(*(int*) a);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool InterpreterRun(Interpreter* a) => aohy(*(int*) a);

    /// <summary>
    /// allowCompletion is marshalled as a single byte and passed through unchanged.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool InterpreterContinue(Interpreter* a, [MarshalAs(UnmanagedType.U1)] bool allowCompletion) => aohz(*(int*) a, 
                                                                                   allowCompletion);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool InterpreterIsRunning(Interpreter* a) => aoia(*(int*) a);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool InterpreterInvokeMethod(Interpreter* a, boost.anz* scriptObject, boost.bfn* tool, boost.bfv* method)
    {
        return aoiq(*(int*) a, scriptObject, tool, method);
    }

    internal static unsafe void ReleaseSharedCount(boost.bfw* a)
    {
        var b = (uint) (*(int*) ((nint) a + 4));
        if (b != 0)
        {
            ajiz(b);
        }
    }

    internal static unsafe void ReleaseSharedCount(boost.bfx* a)
    {
        var b = (uint) (*(int*) ((nint) a + 4));
        if (b != 0)
        {
            ajiz(b);
        }
    }

    internal static unsafe void ReleaseSharedCount(boost.bfy* a)
    {
        var b = (uint) (*(int*) ((nint) a + 4));
        if (b != 0)
        {
            ajiz(b);
        }
    }

    internal static unsafe void ReleaseSharedCount(boost.bfz* a)
    {
        var b = (uint) (*(int*) ((nint) a + 4));
        if (b != 0)
        {
            ajiz(b);
        }
    }

    internal static unsafe void ReleaseSharedCount(boost.bga* a)
    {
        var b = (uint) (*(int*) ((nint) a + 4));
        if (b != 0)
        {
            ajiz(b);
        }
    }

    internal static unsafe void ReleaseSharedCount(boost.bfm* a)
    {
        var b = (uint) (*(int*) ((nint) a + 4));
        if (b != 0)
        {
            ajiz(b);
        }
    }

    internal static unsafe void ReleaseSharedCount(Tracked* a)
    {
        var b = (uint) (*(int*) ((nint) a + 4));
        if (b != 0)
        {
            ajiz(b);
        }
    }

    internal static unsafe void ReleaseSharedCount(boost.bgb* a)
    {
        var b = (uint) (*(int*) ((nint) a + 4));
        if (b != 0)
        {
            ajiz(b);
        }
    }

    internal static unsafe void DestroyList(std.bfq* a) => apqu((std.bip*) a, (std.biq*) a);

    internal static unsafe AST.ScriptTree* ConstructScriptTree(AST.ScriptTree* a)
    {
        *(int*) a = -1;
        var addr0 = (std.th*) ((nint) a + 4);
        *(int*) addr0 = 0;
        *(int*) ((nint) addr0 + 4) = 0;
        *(int*) ((nint) addr0 + 8) = 0;
        return a;
    }

    internal static unsafe AST.ParentStatement* ConstructParentStatement(AST.ParentStatement* a)
    {
        *(int*) a = -1;
        var addr0 = (std.th*) ((nint) a + 4);
        *(int*) addr0 = 0;
        *(int*) ((nint) addr0 + 4) = 0;
        *(int*) ((nint) addr0 + 8) = 0;
        return a;
    }

    internal static unsafe void DestroyParentStatement(AST.ParentStatement* a)
    {
        aopj((std.th*) ((nint) a + 4));
    }

    internal static unsafe void DestroyScriptTree(AST.ScriptTree* a)
    {
        aopj((std.th*) ((nint) a + 4));
    }

    internal static unsafe void DestroyTracker(Tracker* a) => aohj((boost.bgc*) a);

    internal static unsafe void ReleaseSharedCount(boost.bgd* a)
    {
        var b = (uint) (*(int*) ((nint) a + 4));
        if (b != 0)
        {
            ajiz(b);
        }
    }

    internal static unsafe void DestroyBge(boost.bge* a) => aopi((boost.bhc*) a);

    internal static unsafe EvaluateResult* CopyEvaluateResult(EvaluateResult* a, EvaluateResult* A_0)
    {
        *(int*) a = *(int*) A_0;
        alrz((boost.gx*) ((nint) a + 8), 
             (boost.gx*) ((nint) A_0 + 8));
        return a;
    }

    internal static unsafe EvaluateResult* ConstructEvaluateResult(EvaluateResult* a, EvaluateResult* A_0)
    {
        *(int*) a = *(int*) A_0;
        bslo((boost.gx*) ((nint) a + 8), (boost.gx*) ((nint) A_0 + 8));
        return a;
    }

    internal static unsafe void ReleaseSharedCount(boost.bgf* a)
    {
        var b = (uint) (*(int*) ((nint) a + 4));
        if (b != 0)
        {
            ajiz(b);
        }
    }

    internal static unsafe void ReleasePairSharedCount(std.bgg* a)
    {
        boost.bgf* addr0;
        uint b;

        addr0 = (boost.bgf*) ((nint) a + 4);
        b = (uint) (*(int*) ((nint) addr0 + 4));
        if (b != 0)
        {
            ajiz(b);
        }
    }

    internal static unsafe void ReleasePairSharedCount(std.bgh* a)
    {
        boost.bgf* addr0;
        uint b;

        addr0 = (boost.bgf*) ((nint) a + 4);
        b = (uint) (*(int*) ((nint) addr0 + 4));
        if (b != 0)
        {
            ajiz(b);
        }
    }

    /// <summary>
    /// Reads the 4-byte value at offset 52 of the implementation object.
    /// </summary>
    internal static unsafe int GetImplCounter(Interpreter.Impl* a) => *(int*) ((nint) a + 52);

    /// <summary>
    /// Ignores the implementation and always reports false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ImplReturnsFalse(Interpreter.Impl* a) => false;

    internal static unsafe void ReleaseSharedCount(boost.bgi* a)
    {
        var b = (uint) (*(int*) ((nint) a + 4));
        if (b != 0)
        {
            ajiz(b);
        }
    }

    /// <summary>
    /// Iterators compare equal only when their node addresses at offset 0 match; EndIterator writes
    /// 0, so comparing with it tells whether iteration has finished.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IteratorsDiffer(boost.unordered.iterator_detail.ue* x, boost.unordered.iterator_detail.ue* y)
    {
        int a;
        if (*(int*) x == *(int*) y)
        {
            a = 0;
        }
        else
        {
            a = 1;
        }

        return a != 0;
    }

    /// <summary>
    /// The end position is a null node address, so the container argument is not consulted.
    /// </summary>
    internal static unsafe boost.unordered.iterator_detail.ue* EndIterator(boost.unordered.tb* a, boost.unordered.iterator_detail.ue* b)
    {
        *(int*) b = 0;
        return b;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNullPointer(boost.bgi* a) => (byte) (*(int*) a == 0 ? 1 : 0) != 0;

    internal static unsafe ScriptObject* GetScriptObject(boost.bgi* a) => (ScriptObject*) *(int*) a;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNullPointer(boost.bfv* a) => (byte) (*(int*) a == 0 ? 1 : 0) != 0;

    internal static unsafe IMethodRecord* GetMethodRecord(boost.bfv* a) => (IMethodRecord*) *(int*) a;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IteratorNotEqual(std.bgj* a, std.bgj* _Right) => (byte) ((byte) (*(int*) a == *(int*) _Right 
                                                                                          ? 1 
                                                                                          : 0) == 0 
                                                                                 ? 1 
                                                                                 : 0) != 0;

    /// <summary>
    /// Tool elements are 8 bytes wide, so each step moves the position 8 bytes; ToolAt uses the
    /// same stride.
    /// </summary>
    internal static unsafe std.bgj* AdvanceIterator(std.bgj* a)
    {
        *(int*) a = *(int*) a + 8;
        return a;
    }

    /// <summary>
    /// The position itself is the element's address, so dereferencing reinterprets it without a
    /// further load.
    /// </summary>
    internal static unsafe boost.bfn* DereferenceToolIterator(std.bgj* a) => (boost.bfn*) *(int*) a;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IteratorsDiffer(boost.unordered.iterator_detail.bgk* x, boost.unordered.iterator_detail.bgk* y)
    {
        int a;
        if (*(int*) x == *(int*) y)
        {
            a = 0;
        }
        else
        {
            a = 1;
        }

        return a != 0;
    }

    /// <summary>
    /// The node's stored value begins 8 bytes into the node, so a node at address 1000 yields its
    /// value at 1008.
    /// </summary>
    internal static unsafe std.bgh* DereferenceNodeIterator(boost.unordered.iterator_detail.bgk* a) => (std.bgh*) (*(int*) a + 8);

    internal static unsafe boost.unordered.iterator_detail.bgk* ConstructNodeIterator(boost.unordered.iterator_detail.bgk* a, boost.unordered.iterator_detail.bgl* x)
    {
        *(int*) a = *(int*) x;
        return a;
    }

    /// <summary>
    /// A stored-expression holder is treated as present whenever the record address at offset 0 is
    /// nonzero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasStoredExpression(boost.bgf* a)
    {
        int b;

        if (*(int*) a == 0)
        {
            b = 0;
        }
        else
        {
            b = 1;
        }

        return b != 0;
    }

    internal static unsafe Interpreter.Impl.StoredExpressionRecord* GetStoredExpressionRecord(boost.bgf* a) => (Interpreter.Impl.StoredExpressionRecord*) *(int*) a;

    internal static unsafe boost.bgf* ConstructEmpty(boost.bgf* a)
    {
        *(int*) a = 0;
        *(int*) ((nint) a + 4) = 0;
        return a;
    }

    internal static unsafe void ResetBgm(bgm* a)
    {
        aopd(*(int*) a, 0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNullPointer(boost.bgd* a) => (byte) (*(int*) a == 0 ? 1 : 0) != 0;

    internal static unsafe ScriptObject* GetScriptObject(boost.bgd* a) => (ScriptObject*) *(int*) a;

    /// <summary>
    /// Both fields are zeroed before aptg sees the list, so aptg receives a defined object; its
    /// result then replaces the first field.
    /// </summary>
    internal static unsafe std.bfq* ConstructBfq(std.bfq* a)
    {
        *(int*) a = 0;
        *(int*) ((nint) a + 4) = 0;
        *(int*) a = aptg((std.biq*) a);
        return a;
    }

    internal static unsafe void DestroyList(std.bgo* a) => apqu((std.bip*) a, (std.biq*) a);

    /// <summary>
    /// Element address = begin + _Pos * 8, so _Pos 3 yields begin + 24. There is no bounds check,
    /// so _Pos must be less than the element count.
    /// </summary>
    internal static unsafe boost.bfn* ToolAt(std.bfo* a, uint _Pos) => (boost.bfn*) ((int) (_Pos * 8) + *(int*) a);

    /// <summary>
    /// Vector layout is begin at offset 0, end at offset 4 and a third field at offset 8, as
    /// ConstructEmpty's three zeros show.
    /// </summary>
    internal static unsafe std.bgp* VectorEnd(std.bfo* a, std.bgp* b)
    {
        *(int*) b = *(int*) ((nint) a + 4);
        return b;
    }

    internal static unsafe std.bgp* VectorBegin(std.bfo* a, std.bgp* b)
    {
        *(int*) b = *(int*) a;
        return b;
    }

    internal static unsafe void DestroyVector(std.bfo* a) => aopc(a);

    internal static unsafe std.bfo* ConstructEmpty(std.bfo* a)
    {
        *(int*) a = 0;
        *(int*) ((nint) a + 4) = 0;
        *(int*) ((nint) a + 8) = 0;
        return a;
    }

    internal static unsafe ATool* GetTool(boost.bfm* a) => (ATool*) *(int*) a;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNullPointer(boost.bfn* a) => (byte) (*(int*) a == 0 ? 1 : 0) != 0;

    internal static unsafe IToolRecord* GetToolRecord(boost.bfn* a) => (IToolRecord*) *(int*) a;

    internal static unsafe ScriptVerifier* GetScriptVerifier(boost.bga* a) => (ScriptVerifier*) *(int*) a;

    internal static unsafe ScriptContext* GetScriptContext(boost.bfy* a) => (ScriptContext*) *(int*) a;

    internal static unsafe boost.bfy* ConstructEmpty(boost.bfy* a)
    {
        *(int*) a = 0;
        *(int*) ((nint) a + 4) = 0;
        return a;
    }

    internal static unsafe IScriptObject* GetScriptObjectInterface(boost.bfp* a) => (IScriptObject*) *(int*) a;

    internal static unsafe boost.bfp* ConstructEmpty(boost.bfp* a)
    {
        *(int*) a = 0;
        *(int*) ((nint) a + 4) = 0;
        return a;
    }

    internal static unsafe IExecutionContext* GetExecutionContext(boost.bfx* a) => (IExecutionContext*) *(int*) a;

    internal static unsafe std.bgr* FindNode(boost.unordered.bgq* a, std.bgr* b, std.bgh* x)
    {
        arli((boost.unordered.detail.bqh*) a, b, (int*) x, x);
        return b;
    }

    internal static unsafe boost.unordered.iterator_detail.bgl* EndIterator(boost.unordered.bgq* a, boost.unordered.iterator_detail.bgl* b)
    {
        *(int*) b = 0;
        return b;
    }

    internal static unsafe std.bgs* Identity(std.bgs* a) => a;

    internal static unsafe std.bgv* Identity(std.bgv* a) => a;

    internal static unsafe std.bgy* Identity(std.bgy* a) => a;

    /// <summary>
    /// A vector is empty when its begin and end addresses match, which is the case right after
    /// ConstructEmpty zeroes both.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsVectorEmpty(std.bhb* a) => (byte) (*(int*) a == *(int*) ((nint) a + 4) ? 1 : 0) != 0;

    internal static unsafe void DestroyVector(std.bhb* a) => aoph(a);

    internal static unsafe std.bhb* ConstructEmpty(std.bhb* a)
    {
        *(int*) a = 0;
        *(int*) ((nint) a + 4) = 0;
        *(int*) ((nint) a + 8) = 0;
        return a;
    }

    internal static unsafe void DestroyBhc(boost.bhc* a) => aopi(a);

    internal static unsafe ToolRegistry* GetToolRegistry(boost.bfz* a) => (ToolRegistry*) *(int*) a;

    /// <summary>
    /// Performs exactly the same read as GetToolRegistry.
    /// </summary>
    internal static unsafe ToolRegistry* GetToolRegistryPointer(boost.bfz* a) => (ToolRegistry*) *(int*) a;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNullPointer(boost.anz* a) => (byte) (*(int*) a == 0 ? 1 : 0) != 0;

    internal static unsafe IScriptObject* GetScriptObjectInterface(boost.anz* a) => (IScriptObject*) *(int*) a;

    internal static unsafe void DestroyVector(std.th* a) => aopj(a);

    internal static unsafe std.th* ConstructEmpty(std.th* a)
    {
        *(int*) a = 0;
        *(int*) ((nint) a + 4) = 0;
        *(int*) ((nint) a + 8) = 0;
        return a;
    }

    internal static unsafe Interpreter.Impl* GetImpl(boost.bhd* a) => (Interpreter.Impl*) *(int*) a;

    internal static unsafe boost.bhd* ConstructImplPointer(boost.bhd* a, Interpreter.Impl* p)
    {
        *(int*) a = (int) p;
        return a;
    }

    internal static unsafe boost.anq* ConstructEmpty(boost.anq* a)
    {
        *(int*) a = 0;
        *(int*) ((nint) a + 4) = 0;
        return a;
    }

    internal static unsafe std.kz* Identity(std.kz* a) => a;

    /// <summary>
    /// The first field is cleared before aowi copies from f, so aowi starts from an empty target.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe boost.bfd* AssignFunction(boost.bfd* a, boost.bfd* f)
    {
        *(int*) a = 0;
        aowi((boost.bhh*) a, (boost.bhh*) f);
        return a;
    }

    internal static unsafe void DestroyFunction(boost.bhh* a) => aoqf(a);

    /// <summary>
    /// Returns the address of the type_info slot at offset 4, so the caller can read or replace the
    /// stored type.
    /// </summary>
    internal static unsafe type_info** TypeInfoSlot(boost.bfc* a) => (type_info**) ((nint) a + 4);

    /// <summary>
    /// The ownership flag at offset 4 decides whether destruction unlocks the mutex.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool OwnsLock(boost.beq* a) => (*((byte*) a + 4)) != 0;

    /// <summary>
    /// bsde is called with the mutex address only while the ownership flag is set, so a lock that
    /// was never taken is not released.
    /// </summary>
    internal static unsafe void DestroyUniqueLock(boost.beq* a)
    {
        if (*(byte*) ((nint) a + 4) != 0)
        {
            bsde(*(int*) a);
        }
    }

    internal static unsafe boost.beq* ConstructUniqueLock(boost.beq* a , boost.mutex* m_)
    {
        *(int*) a = (int) m_;
        *(sbyte*) ((nint) a + 4) = 0;
        // Ownership starts false, so if aomu does not set it, DestroyUniqueLock leaves the mutex
        // alone.
        aomu(a);
        return a;
    }

    internal static unsafe void ReleaseDetachedCount(std.bet* a)
    {
        var b = (uint) (*(int*) ((nint) a + 4));
        if (b != 0)
        {
            aoaq(b);
        }
    }

    /// <summary>
    /// These elements are 4 bytes wide, so each step moves the position 4 bytes, matching
    /// LastElement's end - 4.
    /// </summary>
    internal static unsafe std.bbd* AdvanceIterator(std.bbd* a)
    {
        *(int*) a = *(int*) a + 4;
        return a;
    }

    internal static unsafe boost.ben* DereferenceIterator(std.bbd* a) => (boost.ben*) *(int*) a;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IteratorNotEqual(std.bbc* a, std.bbc* _Right) => (byte) ((byte) (*(int*) a == *(int*) _Right 
                                                                                        ? 1 
                                                                                        : 0) == 0 
                                                                                 ? 1 
                                                                                 : 0) != 0;

    /// <summary>
    /// Unlike DestroyUniqueLock there is no ownership flag: bsde is always called on the stored
    /// mutex.
    /// </summary>
    internal static unsafe void DestroyLockGuard(boost.bhx* a) => bsde(*(int*) a);

    /// <summary>
    /// The mutex address is stored before aocf runs on it; aocf treats the boost.mutex as a
    /// basic_timed_mutex, whose two-field zero layout matches ConstructMutex.
    /// </summary>
    internal static unsafe boost.bhx* ConstructLockGuard(boost.bhx* a , boost.mutex* m_)
    {
        *(int*) a = (int) m_;
        aocf((boost.detail.basic_timed_mutex*) m_);
        return a;
    }

    /// <summary>
    /// Last element = end - 4, so with end at 2008 the result is 2004. The vector must not be
    /// empty, otherwise the result lies 4 bytes before begin.
    /// </summary>
    internal static unsafe boost.ben* LastElement(std.bhy* a) => (boost.ben*) (*(int*) ((nint) a + 4) - 4);

    /// <summary>
    /// Empty when the begin and end fields at offsets 0 and 4 are equal.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsVectorEmpty(std.bhy* a) => (byte) (*(int*) a == *(int*) ((nint) a + 4) ? 1 : 0) != 0;

    internal static unsafe std.bbd* VectorEnd(std.bhy* a, std.bbd* b)
    {
        *(int*) b = *(int*) ((nint) a + 4);
        return b;
    }
}
