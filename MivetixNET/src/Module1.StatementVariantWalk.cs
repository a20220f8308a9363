internal unsafe partial class Module1
{
    /// <summary>
    /// Declares an extern routine that takes a pointer and a uint. The Unmanaged and PreserveSig
    /// flags mean its body lives in native code and its signature is used as written.
    /// SuppressUnmanagedCodeSecurity drops the security stack walk on each call.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    extern internal static void delete(void* p0, uint p1);

    /// <summary>
    /// Single-pointer overload of the native delete above, with the same Unmanaged, PreserveSig and
    /// security attributes. Which overload runs depends only on whether a uint size argument is
    /// passed.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    extern internal static void delete(void* p0);

    /// <summary>
    /// Ignores every argument and only calls ajjn. Any dispatch that reaches this entry ends there,
    /// with nothing read from the visitor or the storage.
    /// </summary>
    internal static void bnzb(int A_0, boost.detail.variant.wfx* A_1, void* A_2, boost.detail.variant.apply_visitor_unrolled* A_3, boost.sx.has_fallback_type_ A_4, int A_5)
    {
        ajjn();
    }

    /// <summary>
    /// Like bnzb, this ignores all eight arguments and calls ajjn. The two logical_which values and
    /// the tag arguments have no effect on what happens.
    /// </summary>
    internal static void bnzc(int A_0, int A_1, boost.detail.variant.wfx* A_2, void* A_3, boost.mpl.hb A_4, boost.sx.has_fallback_type_ A_5, boost.mpl.nh* A_6, boost.detail.variant.ni* A_7)
    {
        ajjn();
    }

    /// <summary>
    /// Reads the first int of the wfy visitor and passes it to bnwv together with the storage
    /// pointer cast to ToolCallStatement. internal_which is not consulted, so storage is always
    /// treated as the statement's own address.
    /// </summary>
    internal static void bnzd(int __unnamed000, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.ToolCallStatement* __unnamed003, boost.mpl.hb __unnamed004)
    {
        bnwv(*((int*)visitor), (Mivetix.AST.ToolCallStatement*)storage);
    }

    /// <summary>
    /// Walks a LetStatement held in variant storage. The only part visited is the ExpressionNode 32
    /// bytes into the statement. The sign of internal_which decides where the statement is: a value
    /// of 0 or more means it sits inline in storage, and a negative value means storage holds a
    /// pointer to it.
    /// </summary>
    internal static void bnze(int internal_which, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.LetStatement* __unnamed003, boost.mpl.gy __unnamed004)
    {
        // Inline case, which is 0 or above. The expression is at storage + 32; if storage is at
        // address 1000, alnd receives 1032.
        if (internal_which >= 0)
        {
            alnd(((Mivetix.AST.ExpressionNode*)
                ((void**)((byte*)(storage) + 32))));
        }
        else
        {
            // Negative which case. The pointer in storage is read first and 32 is added to it. If
            // storage holds 5000, alnd receives 5032 and not storage + 32.
            alnd(((Mivetix.AST.ExpressionNode*)((byte*)(*(void**)storage) + 32)));
        }
    }

    /// <summary>
    /// Walks an IfStatement. It visits the ExpressionNode at offset 8, then the std.th members at
    /// offsets 56 and 68, in that order, passing each to bnww with the visitor's
    /// ScriptOptimizationVisitor pointer. Offsets are the same in both branches; only the base
    /// address differs.
    /// </summary>
    internal static void bnzf(int internal_which, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.IfStatement* __unnamed003, boost.mpl.gy __unnamed004)
    {
        if (internal_which >= 0)
        {
            // The visitor's first field is read as a ScriptOptimizationVisitor pointer. It is read
            // once and used for both bnww calls.
            Mivetix.ScriptOptimizationVisitor* v = *(Mivetix.ScriptOptimizationVisitor**)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)
                ((byte*)(storage) + 8)));
            // The two bnww calls come after the condition and are 12 bytes apart. With storage at
            // 1000 they receive 1056 and then 1068.
            bnww(v, ((std.th*)((byte*)(storage) + 56)));
            bnww(v, ((std.th*)((byte*)(storage) + 68)));
        }
        else
        {
            // Backup case: storage holds a pointer to the IfStatement, so e is loaded from it
            // before the fixed offsets are added.
            Mivetix.AST.IfStatement* e = *(Mivetix.AST.IfStatement**)storage;
            Mivetix.ScriptOptimizationVisitor* v = *(Mivetix.ScriptOptimizationVisitor**)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)((byte*)(e) + 8)));
            bnww(v, ((std.th*)((byte*)(e) + 56)));
            bnww(v, ((std.th*)((byte*)(e) + 68)));
        }
    }

    /// <summary>
    /// Same shape as bnzd, but for CallStatement. It passes the visitor's first int and the storage
    /// pointer, cast to CallStatement, to bnwv without checking internal_which.
    /// </summary>
    internal static void bnzg(int __unnamed000, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.CallStatement* __unnamed003, boost.mpl.hb __unnamed004)
    {
        bnwv(*((int*)visitor), (Mivetix.AST.CallStatement*)storage);
    }

    /// <summary>
    /// Walks a ForStatement. It visits the ExpressionNodes at offsets 40 and 88 first, then passes
    /// the std.th at offset 4 to bnww with the visitor's first int. The two expressions are always
    /// handled before the std.th member.
    /// </summary>
    internal static void bnzh(int internal_which, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.ForStatement* __unnamed003, boost.mpl.gy __unnamed004)
    {
        if (internal_which >= 0)
        {
            int v = *(int*)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)
                ((void**)((byte*)(storage) + 40))));
            alnd(((Mivetix.AST.ExpressionNode*)
                ((void**)((byte*)(storage) + 88))));
            // The std.th member sits near the start of the statement at offset 4, so with storage
            // at 1000 bnww receives 1004.
            bnww(v, ((std.th*)((void**)((byte*)(storage) + 4))));
        }
        else
        {
            // Negative which case: the ForStatement address is loaded from storage, and the same
            // offsets 40, 88 and 4 are applied to that address.
            Mivetix.AST.ForStatement* l = *(Mivetix.AST.ForStatement**)storage;
            int v = *(int*)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)((byte*)(l) + 40)));
            alnd(((Mivetix.AST.ExpressionNode*)((byte*)(l) + 88)));
            bnww(v, ((std.th*)(((void*)((byte*)(l) + 4)))));
        }
    }

    /// <summary>
    /// Walks a DoUntilStatement: the ExpressionNode at offset 16 goes to alnd, then the std.th at
    /// offset 4 goes to bnww with the visitor's first int. A negative internal_which means storage
    /// holds a pointer to the statement rather than the statement itself.
    /// </summary>
    internal static void bnzi(int internal_which, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.DoUntilStatement* __unnamed003, boost.mpl.gy __unnamed004)
    {
        if (internal_which >= 0)
        {
            int v = *(int*)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)
                ((void**)((byte*)(storage) + 16))));
            bnww(v, ((std.th*)((void**)((byte*)(storage) + 4))));
        }
        else
        {
            Mivetix.AST.DoUntilStatement* p = *(Mivetix.AST.DoUntilStatement**)storage;
            int v = *(int*)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)((byte*)(p) + 16)));
            bnww(v, ((std.th*)(((void*)((byte*)(p) + 4)))));
        }
    }

    /// <summary>
    /// Same layout and order as the DoUntilStatement walker: expression at 16, then std.th at 4. A
    /// negative which dereferences storage first.
    /// </summary>
    internal static void bnzj(int internal_which, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.DoWhileStatement* __unnamed003, boost.mpl.gy __unnamed004)
    {
        if (internal_which >= 0)
        {
            int v = *(int*)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)
                ((void**)((byte*)(storage) + 16))));
            bnww(v, ((std.th*)((void**)((byte*)(storage) + 4))));
        }
        else
        {
            Mivetix.AST.DoWhileStatement* q = *(Mivetix.AST.DoWhileStatement**)storage;
            int v = *(int*)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)((byte*)(q) + 16)));
            bnww(v, ((std.th*)(((void*)((byte*)(q) + 4)))));
        }
    }

    /// <summary>
    /// WhileWendStatement uses the same offsets as the other loop forms: the expression at 16 is
    /// visited before the std.th at 4.
    /// </summary>
    internal static void bnzk(int internal_which, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.WhileWendStatement* __unnamed003, boost.mpl.gy __unnamed004)
    {
        if (internal_which >= 0)
        {
            int v = *(int*)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)
                ((void**)((byte*)(storage) + 16))));
            bnww(v, ((std.th*)((void**)((byte*)(storage) + 4))));
        }
        else
        {
            Mivetix.AST.WhileWendStatement* p = *(Mivetix.AST.WhileWendStatement**)storage;
            int v = *(int*)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)((byte*)(p) + 16)));
            bnww(v, ((std.th*)(((void*)((byte*)(p) + 4)))));
        }
    }

    /// <summary>
    /// RepeatStatement walker with the same two-step order: the ExpressionNode at offset 16, then
    /// the std.th at offset 4. The base address comes either from storage itself or from the
    /// pointer stored in it, depending on the sign of which.
    /// </summary>
    internal static void bnzl(int internal_which, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.RepeatStatement* __unnamed003, boost.mpl.gy __unnamed004)
    {
        if (internal_which >= 0)
        {
            int v = *(int*)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)
                ((void**)((byte*)(storage) + 16))));
            bnww(v, ((std.th*)((void**)((byte*)(storage) + 4))));
        }
        else
        {
            Mivetix.AST.RepeatStatement* o = *(Mivetix.AST.RepeatStatement**)storage;
            int v = *(int*)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)((byte*)(o) + 16)));
            bnww(v, ((std.th*)(((void*)((byte*)(o) + 4)))));
        }
    }

    /// <summary>
    /// Does nothing for a ContinueStatement. No field of it is visited and the visitor is not read.
    /// </summary>
    internal static void bnzm(int __unnamed000, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.ContinueStatement* __unnamed003, boost.mpl.hb __unnamed004)
    {
    }

    /// <summary>
    /// Does nothing for an ExitStatement, mirroring the ContinueStatement entry.
    /// </summary>
    internal static void bnzn(int __unnamed000, boost.detail.variant.wfy* visitor, void* storage, Mivetix.AST.ExitStatement* __unnamed003, boost.mpl.hb __unnamed004)
    {
    }

    /// <summary>
    /// From here to bnzy the walkers take a wfx visitor instead of a wfy one and otherwise match
    /// bnzd to bnzn. This one hands the visitor's first int and the storage, cast to
    /// ToolCallStatement, to bnwv.
    /// </summary>
    internal static void bnzo(int __unnamed000, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.ToolCallStatement* __unnamed003, boost.mpl.hb __unnamed004)
    {
        bnwv(*((int*)visitor), (Mivetix.AST.ToolCallStatement*)storage);
    }

    /// <summary>
    /// LetStatement walker for wfx visitors. It visits the expression at offset 32, found inline
    /// when internal_which is 0 or more and through the stored pointer when it is negative.
    /// </summary>
    internal static void bnzp(int internal_which, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.LetStatement* __unnamed003, boost.mpl.gy __unnamed004)
    {
        if (internal_which >= 0)
        {
            alnd(((Mivetix.AST.ExpressionNode*)
                ((void**)((byte*)(storage) + 32))));
        }
        else
        {
            alnd(((Mivetix.AST.ExpressionNode*)((byte*)(*(void**)storage) + 32)));
        }
    }

    /// <summary>
    /// IfStatement walker for wfx visitors. It visits the condition at 8, then the std.th members
    /// at 56 and 68 with the visitor's first field read as a ScriptOptimizationVisitor pointer.
    /// </summary>
    internal static void bnzq(int internal_which, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.IfStatement* __unnamed003, boost.mpl.gy __unnamed004)
    {
        if (internal_which >= 0)
        {
            Mivetix.ScriptOptimizationVisitor* v = *(Mivetix.ScriptOptimizationVisitor**)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)
                ((byte*)(storage) + 8)));
            bnww(v, ((std.th*)((byte*)(storage) + 56)));
            bnww(v, ((std.th*)((byte*)(storage) + 68)));
        }
        else
        {
            Mivetix.AST.IfStatement* e = *(Mivetix.AST.IfStatement**)storage;
            Mivetix.ScriptOptimizationVisitor* v = *(Mivetix.ScriptOptimizationVisitor**)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)((byte*)(e) + 8)));
            bnww(v, ((std.th*)((byte*)(e) + 56)));
            bnww(v, ((std.th*)((byte*)(e) + 68)));
        }
    }

    /// <summary>
    /// CallStatement walker for wfx visitors. It forwards the visitor's first int and the storage
    /// pointer to bnwv.
    /// </summary>
    internal static void bnzr(int __unnamed000, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.CallStatement* __unnamed003, boost.mpl.hb __unnamed004)
    {
        bnwv(*((int*)visitor), (Mivetix.AST.CallStatement*)storage);
    }

    /// <summary>
    /// ForStatement walker for wfx visitors: the expressions at 40 and 88 first, then the std.th at
    /// offset 4.
    /// </summary>
    internal static void bnzs(int internal_which, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.ForStatement* __unnamed003, boost.mpl.gy __unnamed004)
    {
        if (internal_which >= 0)
        {
            int v = *(int*)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)
                ((void**)((byte*)(storage) + 40))));
            alnd(((Mivetix.AST.ExpressionNode*)
                ((void**)((byte*)(storage) + 88))));
            bnww(v, ((std.th*)((void**)((byte*)(storage) + 4))));
        }
        else
        {
            Mivetix.AST.ForStatement* l = *(Mivetix.AST.ForStatement**)storage;
            int v = *(int*)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)((byte*)(l) + 40)));
            alnd(((Mivetix.AST.ExpressionNode*)((byte*)(l) + 88)));
            bnww(v, ((std.th*)(((void*)((byte*)(l) + 4)))));
        }
    }

    /// <summary>
    /// DoUntilStatement walker for wfx visitors: the expression at 16, then the std.th at 4, with
    /// storage dereferenced first when which is negative.
    /// </summary>
    internal static void bnzt(int internal_which, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.DoUntilStatement* __unnamed003, boost.mpl.gy __unnamed004)
    {
        if (internal_which >= 0)
        {
            int v = *(int*)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)
                ((void**)((byte*)(storage) + 16))));
            bnww(v, ((std.th*)((void**)((byte*)(storage) + 4))));
        }
        else
        {
            Mivetix.AST.DoUntilStatement* p = *(Mivetix.AST.DoUntilStatement**)storage;
            int v = *(int*)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)((byte*)(p) + 16)));
            bnww(v, ((std.th*)(((void*)((byte*)(p) + 4)))));
        }
    }

    /// <summary>
    /// DoWhileStatement walker for wfx visitors, using the same offsets 16 and 4 and the same order
    /// as the wfy version.
    /// </summary>
    internal static void bnzu(int internal_which, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.DoWhileStatement* __unnamed003, boost.mpl.gy __unnamed004)
    {
        if (internal_which >= 0)
        {
            int v = *(int*)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)
                ((void**)((byte*)(storage) + 16))));
            bnww(v, ((std.th*)((void**)((byte*)(storage) + 4))));
        }
        else
        {
            Mivetix.AST.DoWhileStatement* q = *(Mivetix.AST.DoWhileStatement**)storage;
            int v = *(int*)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)((byte*)(q) + 16)));
            bnww(v, ((std.th*)(((void*)((byte*)(q) + 4)))));
        }
    }

    /// <summary>
    /// WhileWendStatement walker for wfx visitors: the expression at 16, then the std.th at 4.
    /// </summary>
    internal static void bnzv(int internal_which, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.WhileWendStatement* __unnamed003, boost.mpl.gy __unnamed004)
    {
        if (internal_which >= 0)
        {
            int v = *(int*)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)
                ((void**)((byte*)(storage) + 16))));
            bnww(v, ((std.th*)((void**)((byte*)(storage) + 4))));
        }
        else
        {
            Mivetix.AST.WhileWendStatement* p = *(Mivetix.AST.WhileWendStatement**)storage;
            int v = *(int*)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)((byte*)(p) + 16)));
            bnww(v, ((std.th*)(((void*)((byte*)(p) + 4)))));
        }
    }

    /// <summary>
    /// RepeatStatement walker for wfx visitors: the expression at 16, then the std.th at 4.
    /// </summary>
    internal static void bnzw(int internal_which, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.RepeatStatement* __unnamed003, boost.mpl.gy __unnamed004)
    {
        if (internal_which >= 0)
        {
            int v = *(int*)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)
                ((void**)((byte*)(storage) + 16))));
            bnww(v, ((std.th*)((void**)((byte*)(storage) + 4))));
        }
        else
        {
            Mivetix.AST.RepeatStatement* o = *(Mivetix.AST.RepeatStatement**)storage;
            int v = *(int*)visitor;
            alnd(((Mivetix.AST.ExpressionNode*)((byte*)(o) + 16)));
            bnww(v, ((std.th*)(((void*)((byte*)(o) + 4)))));
        }
    }

    /// <summary>
    /// Empty ContinueStatement handler for wfx visitors.
    /// </summary>
    internal static void bnzx(int __unnamed000, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.ContinueStatement* __unnamed003, boost.mpl.hb __unnamed004)
    {
    }

    /// <summary>
    /// Empty ExitStatement handler for wfx visitors.
    /// </summary>
    internal static void bnzy(int __unnamed000, boost.detail.variant.wfx* visitor, void* storage, Mivetix.AST.ExitStatement* __unnamed003, boost.mpl.hb __unnamed004)
    {
    }

    /// <summary>
    /// Direct-operand counterpart of bnzd: it receives the statement pointer itself, with no which
    /// to test, and passes the visitor's first int with it to bnwv.
    /// </summary>
    internal static void bnzz(boost.detail.variant.wfy* a, Mivetix.AST.ToolCallStatement* operand, int __unnamed001)
    {
        bnwv(*((int*)a), operand);
    }

    /// <summary>
    /// Handles a LetStatement given by address and visits the expression at operand + 32. It
    /// matches the inline branch of bnze.
    /// </summary>
    internal static void boaa(boost.detail.variant.wfy* a, Mivetix.AST.LetStatement* operand, int __unnamed001)
    {
        alnd(((Mivetix.AST.ExpressionNode*)
            ((void**)((byte*)(operand) + 32))));
    }

    /// <summary>
    /// Overload for a vi wrapper whose first field points to the LetStatement. It loads that
    /// pointer before adding 32, which matches the negative-which branch of bnze.
    /// </summary>
    internal static void boaa(boost.detail.variant.wfy* a, boost.detail.variant.vi* operand, int __unnamed001)
    {
        alnd(((Mivetix.AST.ExpressionNode*)((byte*)(*(void**)operand) + 32)));
    }

    /// <summary>
    /// Handles an IfStatement given by address: the condition at 8, then bnww on offsets 56 and 68
    /// with the visitor's ScriptOptimizationVisitor pointer.
    /// </summary>
    internal static void boab(boost.detail.variant.wfy* a, Mivetix.AST.IfStatement* operand, int __unnamed001)
    {
        Mivetix.ScriptOptimizationVisitor* v = *(Mivetix.ScriptOptimizationVisitor**)a;
        alnd(((Mivetix.AST.ExpressionNode*)
            ((byte*)(operand) + 8)));
        bnww(v, ((std.th*)((byte*)(operand) + 56)));
        bnww(v, ((std.th*)((byte*)(operand) + 68)));
    }

    /// <summary>
    /// vj overload: the IfStatement address is read from the wrapper's first field, then the same
    /// three members are visited in the same order.
    /// </summary>
    internal static void boab(boost.detail.variant.wfy* a, boost.detail.variant.vj* operand, int __unnamed001)
    {
        Mivetix.AST.IfStatement* e = *(Mivetix.AST.IfStatement**)operand;
        Mivetix.ScriptOptimizationVisitor* v = *(Mivetix.ScriptOptimizationVisitor**)a;
        alnd(((Mivetix.AST.ExpressionNode*)((byte*)(e) + 8)));
        bnww(v, ((std.th*)((byte*)(e) + 56)));
        bnww(v, ((std.th*)((byte*)(e) + 68)));
    }

    /// <summary>
    /// Passes the visitor's first int and the CallStatement pointer straight to bnwv.
    /// </summary>
    internal static void boac(boost.detail.variant.wfy* a, Mivetix.AST.CallStatement* operand, int __unnamed001)
    {
        bnwv(*((int*)a), operand);
    }

    /// <summary>
    /// Handles a ForStatement given by address: alnd on offsets 40 and 88, then bnww on offset 4
    /// with the visitor's first int.
    /// </summary>
    internal static void boad(boost.detail.variant.wfy* a, Mivetix.AST.ForStatement* operand, int __unnamed001)
    {
        int v = *(int*)a;
        alnd(((Mivetix.AST.ExpressionNode*)
            ((void**)((byte*)(operand) + 40))));
        alnd(((Mivetix.AST.ExpressionNode*)
            ((void**)((byte*)(operand) + 88))));
        bnww(v, ((std.th*)((void**)((byte*)(operand) + 4))));
    }

    /// <summary>
    /// vk overload: the wrapper's first field is loaded as the ForStatement address before offsets
    /// 40, 88 and 4 are applied.
    /// </summary>
    internal static void boad(boost.detail.variant.wfy* a, boost.detail.variant.vk* operand, int __unnamed001)
    {
        Mivetix.AST.ForStatement* l = *(Mivetix.AST.ForStatement**)operand;
        int v = *(int*)a;
        alnd(((Mivetix.AST.ExpressionNode*)((byte*)(l) + 40)));
        alnd(((Mivetix.AST.ExpressionNode*)((byte*)(l) + 88)));
        bnww(v, ((std.th*)(((void*)((byte*)(l) + 4)))));
    }

    /// <summary>
    /// Handles a DoUntilStatement given by address: the expression at 16, then the std.th at 4.
    /// </summary>
    internal static void boae(boost.detail.variant.wfy* a, Mivetix.AST.DoUntilStatement* operand, int __unnamed001)
    {
        int v = *(int*)a;
        alnd(((Mivetix.AST.ExpressionNode*)
            ((void**)((byte*)(operand) + 16))));
        bnww(v, ((std.th*)((void**)((byte*)(operand) + 4))));
    }

    /// <summary>
    /// vl overload: it dereferences the wrapper to reach the DoUntilStatement, then visits the same
    /// two members.
    /// </summary>
    internal static void boae(boost.detail.variant.wfy* a, boost.detail.variant.vl* operand, int __unnamed001)
    {
        Mivetix.AST.DoUntilStatement* p = *(Mivetix.AST.DoUntilStatement**)operand;
        int v = *(int*)a;
        alnd(((Mivetix.AST.ExpressionNode*)((byte*)(p) + 16)));
        bnww(v, ((std.th*)(((void*)((byte*)(p) + 4)))));
    }

    /// <summary>
    /// Handles a DoWhileStatement given by address, visiting offset 16 before offset 4.
    /// </summary>
    internal static void boaf(boost.detail.variant.wfy* a, Mivetix.AST.DoWhileStatement* operand, int __unnamed001)
    {
        int v = *(int*)a;
        alnd(((Mivetix.AST.ExpressionNode*)
            ((void**)((byte*)(operand) + 16))));
        bnww(v, ((std.th*)((void**)((byte*)(operand) + 4))));
    }

    /// <summary>
    /// vm overload: the DoWhileStatement address comes from the wrapper's first field.
    /// </summary>
    internal static void boaf(boost.detail.variant.wfy* a, boost.detail.variant.vm* operand, int __unnamed001)
    {
        Mivetix.AST.DoWhileStatement* q = *(Mivetix.AST.DoWhileStatement**)operand;
        int v = *(int*)a;
        alnd(((Mivetix.AST.ExpressionNode*)((byte*)(q) + 16)));
        bnww(v, ((std.th*)(((void*)((byte*)(q) + 4)))));
    }

    /// <summary>
    /// Handles a WhileWendStatement given by address: the expression at 16, then the std.th at 4.
    /// </summary>
    internal static void boag(boost.detail.variant.wfy* a, Mivetix.AST.WhileWendStatement* operand, int __unnamed001)
    {
        int v = *(int*)a;
        alnd(((Mivetix.AST.ExpressionNode*)
            ((void**)((byte*)(operand) + 16))));
        bnww(v, ((std.th*)((void**)((byte*)(operand) + 4))));
    }

    /// <summary>
    /// vn overload: the WhileWendStatement is reached through the pointer stored at the start of
    /// the wrapper.
    /// </summary>
    internal static void boag(boost.detail.variant.wfy* a, boost.detail.variant.vn* operand, int __unnamed001)
    {
        Mivetix.AST.WhileWendStatement* p = *(Mivetix.AST.WhileWendStatement**)operand;
        int v = *(int*)a;
        alnd(((Mivetix.AST.ExpressionNode*)((byte*)(p) + 16)));
        bnww(v, ((std.th*)(((void*)((byte*)(p) + 4)))));
    }

    /// <summary>
    /// Handles a RepeatStatement given by address: the expression at 16, then the std.th at 4.
    /// </summary>
    internal static void boah(boost.detail.variant.wfy* a, Mivetix.AST.RepeatStatement* operand, int __unnamed001)
    {
        int v = *(int*)a;
        alnd(((Mivetix.AST.ExpressionNode*)
            ((void**)((byte*)(operand) + 16))));
        bnww(v, ((std.th*)((void**)((byte*)(operand) + 4))));
    }

    /// <summary>
    /// vo overload: the RepeatStatement address is loaded from the wrapper first.
    /// </summary>
    internal static void boah(boost.detail.variant.wfy* a, boost.detail.variant.vo* operand, int __unnamed001)
    {
        Mivetix.AST.RepeatStatement* o = *(Mivetix.AST.RepeatStatement**)operand;
        int v = *(int*)a;
        alnd(((Mivetix.AST.ExpressionNode*)((byte*)(o) + 16)));
        bnww(v, ((std.th*)(((void*)((byte*)(o) + 4)))));
    }

    /// <summary>
    /// Nothing is visited for a ContinueStatement passed directly.
    /// </summary>
    internal static void boai(boost.detail.variant.wfy* a, Mivetix.AST.ContinueStatement* operand, int __unnamed001)
    {
    }

    /// <summary>
    /// Nothing is visited for an ExitStatement passed directly.
    /// </summary>
    internal static void boaj(boost.detail.variant.wfy* a, Mivetix.AST.ExitStatement* operand, int __unnamed001)
    {
    }

    /// <summary>
    /// From here to boau the direct-operand handlers take a wfx visitor and repeat the wfy set
    /// above member for member. This one forwards to bnwv for a ToolCallStatement.
    /// </summary>
    internal static void boak(boost.detail.variant.wfx* a, Mivetix.AST.ToolCallStatement* operand, int __unnamed001)
    {
        bnwv(*((int*)a), operand);
    }

    /// <summary>
    /// Visits the expression at offset 32 of a LetStatement given by address.
    /// </summary>
    internal static void boal(boost.detail.variant.wfx* a, Mivetix.AST.LetStatement* operand, int __unnamed001)
    {
        alnd(((Mivetix.AST.ExpressionNode*)
            ((void**)((byte*)(operand) + 32))));
    }

    /// <summary>
    /// Dereferences the vi wrapper to find the LetStatement, then visits its expression at offset
    /// 32.
    /// </summary>
    internal static void boal(boost.detail.variant.wfx* a, boost.detail.variant.vi* operand, int __unnamed001)
    {
        alnd(((Mivetix.AST.ExpressionNode*)((byte*)(*(void**)operand) + 32)));
    }

    /// <summary>
    /// Visits the IfStatement condition at offset 8, then the std.th members at 56 and 68, through
    /// the visitor's ScriptOptimizationVisitor pointer.
    /// </summary>
    internal static void boam(boost.detail.variant.wfx* a, Mivetix.AST.IfStatement* operand, int __unnamed001)
    {
        Mivetix.ScriptOptimizationVisitor* v = *(Mivetix.ScriptOptimizationVisitor**)a;
        alnd(((Mivetix.AST.ExpressionNode*)
            ((byte*)(operand) + 8)));
        bnww(v, ((std.th*)((byte*)(operand) + 56)));
        bnww(v, ((std.th*)((byte*)(operand) + 68)));
    }

    /// <summary>
    /// vj overload of boam: the IfStatement address comes from the wrapper's first field.
    /// </summary>
    internal static void boam(boost.detail.variant.wfx* a, boost.detail.variant.vj* operand, int __unnamed001)
    {
        Mivetix.AST.IfStatement* e = *(Mivetix.AST.IfStatement**)operand;
        Mivetix.ScriptOptimizationVisitor* v = *(Mivetix.ScriptOptimizationVisitor**)a;
        alnd(((Mivetix.AST.ExpressionNode*)((byte*)(e) + 8)));
        bnww(v, ((std.th*)((byte*)(e) + 56)));
        bnww(v, ((std.th*)((byte*)(e) + 68)));
    }

    /// <summary>
    /// Forwards the wfx visitor's first int and the CallStatement to bnwv.
    /// </summary>
    internal static void boan(boost.detail.variant.wfx* a, Mivetix.AST.CallStatement* operand, int __unnamed001)
    {
        bnwv(*((int*)a), operand);
    }

    /// <summary>
    /// ForStatement given by address: both expressions (40, 88) are visited before the std.th at 4.
    /// </summary>
    internal static void boao(boost.detail.variant.wfx* a, Mivetix.AST.ForStatement* operand, int __unnamed001)
    {
        int v = *(int*)a;
        alnd(((Mivetix.AST.ExpressionNode*)
            ((void**)((byte*)(operand) + 40))));
        alnd(((Mivetix.AST.ExpressionNode*)
            ((void**)((byte*)(operand) + 88))));
        bnww(v, ((std.th*)((void**)((byte*)(operand) + 4))));
    }

    /// <summary>
    /// vk overload: the ForStatement is loaded from the wrapper before walking.
    /// </summary>
    internal static void boao(boost.detail.variant.wfx* a, boost.detail.variant.vk* operand, int __unnamed001)
    {
        Mivetix.AST.ForStatement* l = *(Mivetix.AST.ForStatement**)operand;
        int v = *(int*)a;
        alnd(((Mivetix.AST.ExpressionNode*)((byte*)(l) + 40)));
        alnd(((Mivetix.AST.ExpressionNode*)((byte*)(l) + 88)));
        bnww(v, ((std.th*)(((void*)((byte*)(l) + 4)))));
    }

    /// <summary>
    /// DoUntilStatement given by address: offset 16, then offset 4.
    /// </summary>
    internal static void boap(boost.detail.variant.wfx* a, Mivetix.AST.DoUntilStatement* operand, int __unnamed001)
    {
        int v = *(int*)a;
        alnd(((Mivetix.AST.ExpressionNode*)
            ((void**)((byte*)(operand) + 16))));
        bnww(v, ((std.th*)((void**)((byte*)(operand) + 4))));
    }

    /// <summary>
    /// vl overload: the DoUntilStatement is reached through the wrapper's stored pointer.
    /// </summary>
    internal static void boap(boost.detail.variant.wfx* a, boost.detail.variant.vl* operand, int __unnamed001)
    {
        Mivetix.AST.DoUntilStatement* p = *(Mivetix.AST.DoUntilStatement**)operand;
        int v = *(int*)a;
        alnd(((Mivetix.AST.ExpressionNode*)((byte*)(p) + 16)));
        bnww(v, ((std.th*)(((void*)((byte*)(p) + 4)))));
    }

    /// <summary>
    /// DoWhileStatement given by address: offset 16, then offset 4.
    /// </summary>
    internal static void boaq(boost.detail.variant.wfx* a, Mivetix.AST.DoWhileStatement* operand, int __unnamed001)
    {
        int v = *(int*)a;
        alnd(((Mivetix.AST.ExpressionNode*)
            ((void**)((byte*)(operand) + 16))));
        bnww(v, ((std.th*)((void**)((byte*)(operand) + 4))));
    }

    /// <summary>
    /// vm overload: the DoWhileStatement is loaded from the wrapper.
    /// </summary>
    internal static void boaq(boost.detail.variant.wfx* a, boost.detail.variant.vm* operand, int __unnamed001)
    {
        Mivetix.AST.DoWhileStatement* q = *(Mivetix.AST.DoWhileStatement**)operand;
        int v = *(int*)a;
        alnd(((Mivetix.AST.ExpressionNode*)((byte*)(q) + 16)));
        bnww(v, ((std.th*)(((void*)((byte*)(q) + 4)))));
    }

    /// <summary>
    /// WhileWendStatement given by address: offset 16, then offset 4.
    /// </summary>
    internal static void boar(boost.detail.variant.wfx* a, Mivetix.AST.WhileWendStatement* operand, int __unnamed001)
    {
        int v = *(int*)a;
        alnd(((Mivetix.AST.ExpressionNode*)
            ((void**)((byte*)(operand) + 16))));
        bnww(v, ((std.th*)((void**)((byte*)(operand) + 4))));
    }

    /// <summary>
    /// vn overload: the WhileWendStatement is loaded from the wrapper.
    /// </summary>
    internal static void boar(boost.detail.variant.wfx* a, boost.detail.variant.vn* operand, int __unnamed001)
    {
        Mivetix.AST.WhileWendStatement* p = *(Mivetix.AST.WhileWendStatement**)operand;
        int v = *(int*)a;
        alnd(((Mivetix.AST.ExpressionNode*)((byte*)(p) + 16)));
        bnww(v, ((std.th*)(((void*)((byte*)(p) + 4)))));
    }

    /// <summary>
    /// RepeatStatement given by address: offset 16, then offset 4.
    /// </summary>
    internal static void boas(boost.detail.variant.wfx* a, Mivetix.AST.RepeatStatement* operand, int __unnamed001)
    {
        int v = *(int*)a;
        alnd(((Mivetix.AST.ExpressionNode*)
            ((void**)((byte*)(operand) + 16))));
        bnww(v, ((std.th*)((void**)((byte*)(operand) + 4))));
    }

    /// <summary>
    /// vo overload: the RepeatStatement is loaded from the wrapper.
    /// </summary>
    internal static void boas(boost.detail.variant.wfx* a, boost.detail.variant.vo* operand, int __unnamed001)
    {
        Mivetix.AST.RepeatStatement* o = *(Mivetix.AST.RepeatStatement**)operand;
        int v = *(int*)a;
        alnd(((Mivetix.AST.ExpressionNode*)((byte*)(o) + 16)));
        bnww(v, ((std.th*)(((void*)((byte*)(o) + 4)))));
    }

    /// <summary>
    /// Empty handler for a ContinueStatement with a wfx visitor.
    /// </summary>
    internal static void boat(boost.detail.variant.wfx* a, Mivetix.AST.ContinueStatement* operand, int __unnamed001)
    {
    }

    /// <summary>
    /// Empty handler for an ExitStatement with a wfx visitor.
    /// </summary>
    internal static void boau(boost.detail.variant.wfx* a, Mivetix.AST.ExitStatement* operand, int __unnamed001)
    {
    }

    /// <summary>
    /// Placement new: it returns the caller's address unchanged and allocates nothing. The size
    /// argument is ignored, so the caller must supply memory large enough for the object.
    /// </summary>
    internal static void* @new(uint __unnamed000, void* _Where, bs.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static void delete(void* A_0, void* A_1, bs.__clr_placement_new_t A_2)
    {
    }

    /// <summary>
    /// Stores the result of bsbq in the static field ahuk. Code that reads ahuk depends on this
    /// having run first.
    /// </summary>
    internal static void boav()
    {
        ahuk = bsbq();
    }

    /// <summary>
    /// Stores a fresh bsbq result in ahuc. This call is separate from the one in boav, so the two
    /// fields get the values of two distinct calls.
    /// </summary>
    internal static void boaw()
    {
        ahuc = bsbq();
    }

    /// <summary>
    /// Stores the result of bsbr in the static field ahuh.
    /// </summary>
    internal static void boax()
    {
        ahuh = bsbr();
    }

    /// <summary>
    /// Writes 1 into the first byte at a and returns the same pointer, so the call can be used
    /// inline where the pointer is needed.
    /// </summary>
    internal static Mivetix.Detail.zv* boay(Mivetix.Detail.zv* a)
    {
        *((byte*)((byte*)a)) = 1;
        return a;
    }

    /// <summary>
    /// Bool overload: any non-zero byte at source counts as true, so a stored 0x02 also gives true.
    /// The a argument is not read.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool boaz(Mivetix.Detail.zv* a, bool* source)
    {
        return *(byte*)source != 0;
    }

    /// <summary>
    /// Double overload: the result is true for every value except +0.0 and -0.0. NaN compares
    /// unequal to 0, so NaN also gives true.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool boaz(Mivetix.Detail.zv* a, double* source)
    {
        return (sbyte)(*source != 0 ? 1 : 0) != 0;
    }

    /// <summary>
    /// Sets bit 1 in the int at offset 20 of the ScriptRunVisitor. OR keeps any bits already set;
    /// the statement argument is not read.
    /// </summary>
    internal static void bobe(Mivetix.ScriptRunVisitor* a, Mivetix.AST.ContinueStatement* statement)
    {
        *((int*)((byte*)a + 20)) = *((int*)((byte*)a + 20)) | 1;
    }

    /// <summary>
    /// Sets bit 2 in the same int at offset 20. After a continue and then an exit, a field that
    /// started at 0 holds 3.
    /// </summary>
    internal static void bobe(Mivetix.ScriptRunVisitor* a, Mivetix.AST.ExitStatement* statement)
    {
        *((int*)((byte*)a + 20)) = *((int*)((byte*)a + 20)) | 2;
    }

    /// <summary>
    /// Reads the int at offset 4 as an unsigned serial number and passes it to ajiz only when it is
    /// non-zero.
    /// </summary>
    internal static void bobg(Mivetix.bs.StepNotificationVisitor* a)
    {
        uint serialNo = (uint)(*(int*)((byte*)a + 4));
        // Zero skips the call. A negative stored int such as -1 becomes 4294967295 after the cast,
        // so it is still non-zero and is passed on.
        if (serialNo != 0)
        {
            ajiz(serialNo);
        }
    }

    /// <summary>
    /// Stores a double in the variant. The value goes into storage at offset 8 and the index at
    /// offset 0 is set to 1, which is the index that boch reads back as a double.
    /// </summary>
    internal static void bsvo(boost.gx* a, double* operand, int __unnamed001, boost.mpl.gy __unnamed002)
    {
        *(double*)((byte*)a + 8) = *operand;
        *(int*)((byte*)a) = 1;
    }

    /// <summary>
    /// Builds a visitor wrapper by storing the ScriptRunVisitor pointer in its first field, then
    /// returns the wrapper. bocc and bocf read the visitor from that field during dispatch.
    /// </summary>
    internal static boost.detail.variant.wgj* bobx(boost.detail.variant.wgj* a, Mivetix.ScriptRunVisitor* visitor)
    {
        *(Mivetix.ScriptRunVisitor**)a = visitor;
        return a;
    }

    /// <summary>
    /// Same wrapper construction for a StepNotificationVisitor, used by the bocb and boce dispatch
    /// paths.
    /// </summary>
    internal static boost.detail.variant.wgk* boby(boost.detail.variant.wgk* a, Mivetix.bs.StepNotificationVisitor* visitor)
    {
        *(Mivetix.bs.StepNotificationVisitor**)a = visitor;
        return a;
    }

    /// <summary>
    /// Stores the zv pointer in the acj wrapper's first field. boch later reads that field back in
    /// its case 2.
    /// </summary>
    internal static boost.detail.variant.acj* bobz(boost.detail.variant.acj* a, Mivetix.Detail.zv* visitor)
    {
        *((Mivetix.Detail.zv*
            *)a) = visitor;
        return a;
    }

    /// <summary>
    /// Dispatches a visit on a gx variant. It reads the stored index at offset 0, turns it into a
    /// logical index, and hands the storage starting at offset 8 to boch.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool boca(boost.gx* a, boost.detail.variant.acj* visitor)
    {
        boost.mpl.gy nil = default(boost.mpl.gy);
        boost.gx.has_fallback_type_ fallback_type = default(boost.gx.has_fallback_type_);
        int which = *(int*)a;
        // A negative index marks backup storage and maps back to -1 - which. For example, which =
        // -3 gives logical 2, and which = 2 stays 2. Both values reach the callee, so it can
        // choose between inline and indirect storage.
        uint logical_which = (sbyte)(which < 0 ? 1 : 0) != 0 ? (uint)(-1 - which) : (uint)(which);
        return boch(which, (int)(logical_which), visitor, (void*)((byte*)a + 8), nil, fallback_type, ((boost.mpl.mr*)(0)), ((boost.detail.variant.ms*)(0)));
    }

    /// <summary>
    /// Same index decoding for an sx variant, but dispatches through boci and returns the
    /// PostPauseAction.Type value it produces. The trailing default values and null pointers carry
    /// no data; only their types differ between these calls.
    /// </summary>
    internal static Mivetix.PostPauseAction.Type bocb(boost.sx* a, boost.detail.variant.wgk* visitor)
    {
        boost.mpl.gy nil = default(boost.mpl.gy);
        boost.sx.has_fallback_type_ fallback_type = default(boost.sx.has_fallback_type_);
        int which = *(int*)a;
        uint logical_which = (sbyte)(which < 0 ? 1 : 0) != 0 ? (uint)(-1 - which) : (uint)(which);
        return boci(which, (int)(logical_which), visitor, (void*)((byte*)a + 8), nil, fallback_type, ((boost.mpl.hb*)(0)), ((boost.detail.variant.ih*)(0)));
    }

    /// <summary>
    /// Decodes an sx variant's index the same way and dispatches the ScriptRunVisitor wrapper
    /// through bocj. No result is returned.
    /// </summary>
    internal static void bocc(boost.sx* a, boost.detail.variant.wgj* visitor)
    {
        boost.mpl.gy nil = default(boost.mpl.gy);
        boost.sx.has_fallback_type_ fallback_type = default(boost.sx.has_fallback_type_);
        int which = *(int*)a;
        uint logical_which = (sbyte)(which < 0 ? 1 : 0) != 0 ? (uint)(-1 - which) : (uint)(which);
        bocj(which, (int)(logical_which), visitor, (void*)((byte*)a + 8), nil, fallback_type, ((boost.mpl.hb*)(0)), ((boost.detail.variant.ih*)(0)));
    }

    /// <summary>
    /// Variant of boca that sends the same decoded indices and storage to bock instead of boch.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool btcf(boost.gx* a, boost.detail.variant.acj* visitor)
    {
        boost.mpl.gy nil = default(boost.mpl.gy);
        boost.gx.has_fallback_type_ fallback_type = default(boost.gx.has_fallback_type_);
        int which = *(int*)a;
        uint logical_which = (sbyte)(which < 0 ? 1 : 0) != 0 ? (uint)(-1 - which) : (uint)(which);
        return bock(which, (int)(logical_which), visitor, (void*)((byte*)a + 8), nil, fallback_type, ((boost.mpl.mr*)(0)), ((boost.detail.variant.ms*)(0)));
    }

    /// <summary>
    /// Takes indices the caller has already decoded and a storage pointer, and forwards them to
    /// boch. The caller must supply a logical_which that matches internal_which.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool bocd(int internal_which, int logical_which, boost.detail.variant.acj* visitor, void* storage)
    {
        boost.mpl.gy nil = default(boost.mpl.gy);
        boost.gx.has_fallback_type_ fallback_type = default(boost.gx.has_fallback_type_);
        return boch(internal_which, logical_which, visitor, storage, nil, fallback_type, ((boost.mpl.mr*)(0)), ((boost.detail.variant.ms*)(0)));
    }

    /// <summary>
    /// Pre-decoded form of bocb: it forwards to boci and returns its PostPauseAction.Type.
    /// </summary>
    internal static Mivetix.PostPauseAction.Type boce(int internal_which, int logical_which, boost.detail.variant.wgk* visitor, void* storage)
    {
        boost.mpl.gy nil = default(boost.mpl.gy);
        boost.sx.has_fallback_type_ fallback_type = default(boost.sx.has_fallback_type_);
        return boci(internal_which, logical_which, visitor, storage, nil, fallback_type, ((boost.mpl.hb*)(0)), ((boost.detail.variant.ih*)(0)));
    }

    /// <summary>
    /// Pre-decoded form of bocc: it forwards to bocj with the caller's indices and storage.
    /// </summary>
    internal static void bocf(int internal_which, int logical_which, boost.detail.variant.wgj* visitor, void* storage)
    {
        boost.mpl.gy nil = default(boost.mpl.gy);
        boost.sx.has_fallback_type_ fallback_type = default(boost.sx.has_fallback_type_);
        bocj(internal_which, logical_which, visitor, storage, nil, fallback_type, ((boost.mpl.hb*)(0)), ((boost.detail.variant.ih*)(0)));
    }

    /// <summary>
    /// Pre-decoded form of btcf: it forwards to bock.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool bocg(int internal_which, int logical_which, boost.detail.variant.acj* visitor, void* storage)
    {
        boost.mpl.gy nil = default(boost.mpl.gy);
        boost.gx.has_fallback_type_ fallback_type = default(boost.gx.has_fallback_type_);
        return bock(internal_which, logical_which, visitor, storage, nil, fallback_type, ((boost.mpl.mr*)(0)), ((boost.detail.variant.ms*)(0)));
    }

    /// <summary>
    /// Turns the value in a gx variant into a bool, choosing the conversion by logical_which.
    /// internal_which is not read by any case.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool boch(int internal_which, int logical_which, boost.detail.variant.acj* visitor, void* storage, boost.mpl.gy __unnamed004, boost.gx.has_fallback_type_ no_backup_flag, boost.mpl.mr* __unnamed006, boost.detail.variant.ms* __unnamed007)
    {
        switch (logical_which)
        {
            // Index 0 holds a bool: the first storage byte is tested against zero, as in the bool
            // overload of boaz.
            case 0:
                return *(byte*)storage != 0;
            // Index 1 holds a double, the slot bsvo writes: any value other than plus or minus
            // zero, NaN included, gives true.
            case 1:
                return (sbyte)(*(double*)storage != 0 ? 1 : 0) != 0;
            // Index 2 is converted by a boaz overload that takes std.hv storage. It is called with
            // the zv pointer read from the visitor's first field.
            case 2:
                return boaz(*((Mivetix.Detail.zv**)visitor), ((std.hv*)(storage)));
            // Every index from 3 to 19, and any index outside the listed cases, calls ajjn and
            // then falls out of the switch.
            case 3:
                ajjn();
                break;
            case 4:
                ajjn();
                break;
            case 5:
                ajjn();
                break;
            case 6:
                ajjn();
                break;
            case 7:
                ajjn();
                break;
            case 8:
                ajjn();
                break;
            case 9:
                ajjn();
                break;
            case 10:
                ajjn();
                break;
            case 11:
                ajjn();
                break;
            case 12:
                ajjn();
                break;
            case 13:
                ajjn();
                break;
            case 14:
                ajjn();
                break;
            case 15:
                ajjn();
                break;
            case 16:
                ajjn();
                break;
            case 17:
                ajjn();
                break;
            case 18:
                ajjn();
                break;
            case 19:
                ajjn();
                break;
            default:
                ajjn();
                break;
        }

        // Reached only after one of the ajjn cases, so any index other than 0, 1 or 2 that returns
        // here yields false.
        return false;
    }
}
