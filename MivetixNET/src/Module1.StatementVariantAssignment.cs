internal partial class Module1
{
    /// <summary>
    /// Reads the first 4-byte word of seq and returns it as a pointer. The same pattern recurs
    /// throughout: offset 0 holds the first element and offset 4 the second, each a 32-bit pointer
    /// read with an int cast.
    /// </summary>
    internal static unsafe boost.phoenix.eyl* awmk(boost.phoenix.eyk* seq) {
        return (boost.phoenix.eyl*)*(int*)seq;
    }
    
    /// <summary>
    /// Returns the second element of seq, the pointer stored 4 bytes in, next to the one awmk
    /// returns from offset 0.
    /// </summary>
    internal static unsafe boost.phoenix.default_actions* awml(boost.phoenix.eyk* seq) {
        return (boost.phoenix.default_actions*)*(int*)((byte*)seq + 4);
    }
    
    /// <summary>
    /// Takes the first-element pointer at offset 0 of an eyg sequence; awmn reads its neighbour at
    /// offset 4.
    /// </summary>
    internal static unsafe boost.phoenix.eyh* awmm(boost.phoenix.eyg* seq) {
        return (boost.phoenix.eyh*)*(int*)seq;
    }
    
    internal static unsafe boost.phoenix.default_actions* awmn(boost.phoenix.eyg* seq) {
        return (boost.phoenix.default_actions*)*(int*)((byte*)seq + 4);
    }
    
    /// <summary>
    /// Returns the pointer at offset 0 of fmz, which awmp then dereferences again to reach the
    /// ExpressionNode.
    /// </summary>
    internal static unsafe boost.fusion.eya* awmo(boost.phoenix.fmz* seq) {
        return (boost.fusion.eya*)*(int*)seq;
    }
    
    /// <summary>
    /// Second step of a two-level read: the word at offset 0 of val is taken as the ExpressionNode
    /// pointer.
    /// </summary>
    internal static unsafe Mivetix.AST.ExpressionNode* awmp(boost.fusion.eya* val) {
        return (Mivetix.AST.ExpressionNode*)*(int*)val;
    }
    
    /// <summary>
    /// Returns the pointer at offset 0 of fna, which awmr dereferences again to reach the std.th
    /// value.
    /// </summary>
    internal static unsafe boost.fusion.eyc* awmq(boost.phoenix.fna* seq) {
        return (boost.fusion.eyc*)*(int*)seq;
    }
    
    internal static unsafe std.th* awmr(boost.fusion.eyc* val) {
        return (std.th*)*(int*)val;
    }
    
    /// <summary>
    /// Counts whole boost.sx elements between two positions, using a fixed element size of 144
    /// bytes. Example: a gap of 288 bytes gives 2, and equal pointers give 0.
    /// </summary>
    internal static unsafe int awms(boost.sx* _First, boost.sx* _Last) {
        return ((int)(((byte*)_Last - (byte*)_First) / 144));
    }
    
    /// <summary>
    /// Moves _First by _Off elements of 144 bytes each. A negative _Off moves backward, and 0
    /// returns _First unchanged.
    /// </summary>
    internal static unsafe boost.sx* awmt(boost.sx* _First, int _Off) {
        return ((boost.sx*)(((byte*)_First + (_Off * 144))));
    }
    
    /// <summary>
    /// Copies [_First, _Last) into _Dest one element at a time with awnj and returns the position
    /// just past the last written element. Example: three elements return _Dest plus 432 bytes. An
    /// empty range returns _Dest untouched.
    /// </summary>
    internal static unsafe boost.sx* awmu(boost.sx* _First, boost.sx* _Last, boost.sx* _Dest) {
        if ((_First != _Last)) {
            // Loop with the exit test at the bottom. This is correct only because the emptiness
            // check above already rejected _First == _Last.
            for (; ; ) {
                awnj(_Dest, _First);

                _Dest = ((boost.sx*)(((byte*)_Dest + 144)));
                _First = ((boost.sx*)(((byte*)_First + 144)));
                if ((_First == _Last)) {
                    break;
                }
            }
        }
        return _Dest;
    }
    
    /// <summary>
    /// Forwards the copy to awnr and passes the th pointer reinterpreted as a std.tj pointer in the
    /// last argument.
    /// </summary>
    internal static unsafe boost.sx* awmv(std.th* a, boost.sx* _First, boost.sx* _Last, boost.sx* _Dest) {
        return awnr(_First, _Last, _Dest, ((std.tj*)(a)));
    }
    
    /// <summary>
    /// Returns the eom pointer held in the second slot, offset 4, of an fmz sequence.
    /// </summary>
    internal static unsafe boost.spirit.eom* awmw(boost.phoenix.fmz* seq) {
        return (boost.spirit.eom*)*(int*)((byte*)seq + 4);
    }
    
    internal static unsafe boost.spirit.eom* awmx(boost.phoenix.fna* seq) {
        return (boost.spirit.eom*)*(int*)((byte*)seq + 4);
    }
    
    /// <summary>
    /// Converts an element count into a byte count at 144 bytes per element. 29826161 × 144 =
    /// 4294967184 still fits in a uint, while 29826162 × 144 would exceed 4294967295. Counts above
    /// the limit therefore go to ajhi before the multiply.
    /// </summary>
    internal static uint awmy(uint _Count) {
        if ((_Count > 29826161)) {
            ajhi();
        }
        return (_Count * 144);
    }
    
    /// <summary>
    /// Returns a unchanged; i is ignored.
    /// </summary>
    internal static unsafe boost.fusion.ceq* awmz(boost.fusion.ceq* a, boost.fusion.fmy* i) {
        return a;
    }
    
    /// <summary>
    /// Reinterprets the fnb pointer as an fmy pointer without reading or moving anything.
    /// </summary>
    internal static unsafe boost.fusion.fmy* awna(boost.fusion.fnb* a) {
        return ((boost.fusion.fmy*)(a));
    }
    
    /// <summary>
    /// Reads the ere pointer from offset 0 of the flo element.
    /// </summary>
    internal static unsafe boost.spirit.qi.ere* awnb(boost.fusion.flo* i) {
        return (boost.spirit.qi.ere*)*(int*)i;
    }
    
    internal static unsafe boost.phoenix.default_actions* awnc(boost.phoenix.eyk* seq) {
        return (boost.phoenix.default_actions*)*(int*)((byte*)seq + 4);
    }
    
    internal static unsafe boost.phoenix.default_actions* awnd(boost.phoenix.eyg* seq) {
        return (boost.phoenix.default_actions*)*(int*)((byte*)seq + 4);
    }
    
    internal static unsafe Mivetix.AST.ExpressionNode* awne(boost.fusion.eya* seq) {
        return (Mivetix.AST.ExpressionNode*)*(int*)seq;
    }
    
    internal static unsafe boost.phoenix.eyl* awnf(boost.phoenix.eyk* seq) {
        return (boost.phoenix.eyl*)*(int*)seq;
    }
    
    internal static unsafe std.th* awng(boost.fusion.eyc* seq) {
        return (std.th*)*(int*)seq;
    }
    
    internal static unsafe boost.phoenix.eyh* awnh(boost.phoenix.eyg* seq) {
        return (boost.phoenix.eyh*)*(int*)seq;
    }
    
    /// <summary>
    /// Assigns rhs into a through awnj and returns a, so a caller can use the result the way it
    /// would use an assignment expression.
    /// </summary>
    internal static unsafe boost.sx* awni(boost.sx* a, boost.sx* rhs) {
        awnj(a, rhs);
        return a;
    }
    
    /// <summary>
    /// Fills an assigner record with the target at offset 0 and the source's which value at offset
    /// 4. Later visits of the target with this record use both fields.
    /// </summary>
    internal static unsafe boost.sx.assigner* awnk(boost.sx.assigner* a, boost.sx* lhs, int rhs_which) {
        *(boost.sx**)((byte*)a + 0) = lhs;
        *(int*)((byte*)a + 4) = rhs_which;
        return a;
    }
    
    /// <summary>
    /// Adds a fifth word to the record layout awoh reads. Offset 16 holds the attribute pointer,
    /// which is passed as attr, while the first 16 bytes are reused as the ebx fields.
    /// </summary>
    internal static unsafe bool awnl(boost.spirit.qi.detail.ecb* a, boost.spirit.qi.ere* component, boost.mpl.hb _) {
        return awoh(((boost.spirit.qi.detail.ebx*)(a)), component, *(std.th**)((byte*)a + 16));
    }
    
    /// <summary>
    /// Reads the eoh pointer stored at offset 0 of the fmy element.
    /// </summary>
    internal static unsafe boost.spirit.qi.eoh* awnm(boost.fusion.fmy* i) {
        return (boost.spirit.qi.eoh*)*(int*)i;
    }
    
    internal static unsafe boost.fusion.eya* awno(boost.phoenix.fmz* seq) {
        return (boost.fusion.eya*)*(int*)seq;
    }
    
    internal static unsafe boost.fusion.eyc* awnp(boost.phoenix.fna* seq) {
        return (boost.fusion.eyc*)*(int*)seq;
    }
    
    /// <summary>
    /// Advances, in place, the iterator stored at *_Where by _Off elements of 144 bytes. Unlike
    /// awmt, it updates the caller's variable instead of returning a new pointer.
    /// </summary>
    internal static unsafe void awnq(boost.sx** _Where, int _Off) {
        *(boost.sx**)_Where = (boost.sx*)(((byte*)*(boost.sx**)_Where) + (_Off * 144));
    }
    
    /// <summary>
    /// Returns the element pointer held in the iterator slot.
    /// </summary>
    internal static unsafe boost.sx* awns(boost.sx** _It) {
        return (boost.sx*)*(int*)_It;
    }
    
    internal static unsafe boost.spirit.eom* awnt(boost.phoenix.fmz* seq) {
        return (boost.spirit.eom*)*(int*)((byte*)seq + 4);
    }
    
    internal static unsafe boost.spirit.eom* awnu(boost.phoenix.fna* seq) {
        return (boost.spirit.eom*)*(int*)((byte*)seq + 4);
    }
    
    internal static unsafe Mivetix.AST.ExpressionNode* awnv(boost.fusion.eya* seq) {
        return (Mivetix.AST.ExpressionNode*)*(int*)seq;
    }
    
    internal static unsafe std.th* awnw(boost.fusion.eyc* seq) {
        return (std.th*)*(int*)seq;
    }
    
    /// <summary>
    /// Dispatches an assign_storage visitor on the variant at a. The selector int sits at offset 0
    /// and the content starts at offset 8. A negative selector maps to a logical index by -1 -
    /// which. Example: -3 gives 2, and 2 stays 2. Both forms are passed on so the handler can tell
    /// whether the content is held in place.
    /// </summary>
    internal static unsafe void awnx(boost.sx* a, boost.detail.variant.assign_storage* visitor) {
        
                int which = *(int*)a;
                int logical_which = ((which < 0) ? (-1 - which) : which);
                
        boost.sx.has_fallback_type_ _;
        boost.mpl.gy gy1;
        awou(which, logical_which, visitor, ((byte*)a + 8), gy1, _, 0, 0);
    }
    
    /// <summary>
    /// Same dispatch as awnx, but with an assigner visitor routed to awov. The content is still
    /// passed as the address 8 bytes into a.
    /// </summary>
    internal static unsafe void awny(boost.sx* a, boost.sx.assigner* visitor) {
        int which = *(int*)a;
        int logical_which = ((which < 0) ? (-1 - which) : which);
                
        boost.sx.has_fallback_type_ _;
        boost.mpl.gy gy1;
        awov(which, logical_which, visitor, ((byte*)a + 8), gy1, _, 0, 0);
    }
    
    /// <summary>
    /// Copies the pointer at offset 4 into offset 0 and returns it, so after the call both slots
    /// hold the same position.
    /// </summary>
    internal static unsafe boost.sx* awnz(std.fne* a) {
        boost.sx* _Temp = (*(boost.sx**)((byte*)a + 4));
        *(boost.sx**)a = _Temp;
        return _Temp;
    }
    
    /// <summary>
    /// Initialises a three-word record. Offsets 0 and 4 both start at _Dest, and offset 8 holds
    /// _Al_. awnz later copies offset 4 back into offset 0.
    /// </summary>
    internal static unsafe std.fne* awob(std.fne* a, boost.sx* _Dest, std.tj* _Al_) {
        *(boost.sx**)a = _Dest;
        *(boost.sx**)((byte*)a + 4) = _Dest;
        *(std.tj**)((byte*)a + 8) = _Al_;
        return a;
    }
    
    internal static unsafe boost.spirit.eom* awoc(boost.phoenix.fna* seq) {
        return (boost.spirit.eom*)*(int*)((byte*)seq + 4);
    }
    
    internal static unsafe boost.spirit.eom* awod(boost.phoenix.fmz* seq) {
        return (boost.spirit.eom*)*(int*)((byte*)seq + 4);
    }
    
    internal static unsafe boost.fusion.eyc* awoe(boost.phoenix.fna* seq) {
        return (boost.fusion.eyc*)*(int*)seq;
    }
    
    internal static unsafe boost.fusion.eya* awof(boost.phoenix.fmz* seq) {
        return (boost.fusion.eya*)*(int*)seq;
    }
    
    internal static unsafe boost.spirit.qi.eoh* awog(boost.fusion.fmy* i) {
        return (boost.spirit.qi.eoh*)*(int*)i;
    }
    
    /// <summary>
    /// Unpacks four words from a: first at 0, last at 4, context at 8 and skipper at 12. It runs
    /// the component through awox with attr and returns the negation of awox's result, so true here
    /// means awox returned false.
    /// </summary>
    internal static unsafe bool awoh(boost.spirit.qi.detail.ebx* a, boost.spirit.qi.ere* component, std.th* attr) {
        
                boost.spirit.classic.cvk* first = *(boost.spirit.classic.cvk**)a;
                boost.spirit.classic.cvk* last = *(boost.spirit.classic.cvk**)((byte*)a + 4);

                boost.spirit.eom* context = *(boost.spirit.eom**)((byte*)a + 8);
                boost.spirit.qi.cvm* skipper = *(boost.spirit.qi.cvm**)((byte*)a + 12);

                return (!(awox(*(boost.spirit.qi.toz*)component, first, last, context, skipper, attr)));
    }
    
    internal static unsafe Mivetix.AST.ExpressionNode* awoj(boost.fusion.eya* seq) {
        return (Mivetix.AST.ExpressionNode*)*(int*)seq;
    }
    
    internal static unsafe std.th* awok(boost.fusion.eyc* seq) {
        return (std.th*)*(int*)seq;
    }
    
    /// <summary>
    /// Variant of awnx for callers that have already split the selector into its raw and logical
    /// forms and located the storage themselves.
    /// </summary>
    internal static unsafe void awol(int internal_which, int logical_which, boost.detail.variant.assign_storage* visitor, void* storage) {
        boost.sx.has_fallback_type_ _;
        boost.mpl.gy gy1;
        awou(internal_which, logical_which, visitor, storage, gy1, _, 0, 0);
    }
    
    /// <summary>
    /// Same as awol, but dispatches an assigner visitor through awov.
    /// </summary>
    internal static unsafe void awom(int internal_which, int logical_which, boost.sx.assigner* visitor, void* storage) {
        boost.sx.has_fallback_type_ _;
        boost.mpl.gy gy1;
        awov(internal_which, logical_which, visitor, storage, gy1, _, 0, 0);
    }
    
    internal static unsafe Mivetix.AST.ExpressionNode* awon(boost.fusion.eya* v) {
        return (Mivetix.AST.ExpressionNode*)*(int*)v;
    }
    
    internal static unsafe std.th* awoo(boost.fusion.eyc* v) {
        return (std.th*)*(int*)v;
    }
    
    /// <summary>
    /// Reads offset 0 of a as the ExpressionNode pointer; the mr argument is only a type tag and is
    /// not read.
    /// </summary>
    internal static unsafe Mivetix.AST.ExpressionNode* awop(boost.fusion.eya* a, boost.mpl.mr _0) {
        return (Mivetix.AST.ExpressionNode*)*(int*)a;
    }
    
    internal static unsafe std.th* awoq(boost.fusion.eyc* a, boost.mpl.mr _0) {
        return (std.th*)*(int*)a;
    }
    
    /// <summary>
    /// Calls awox directly with the same arguments awoh passes, but returns its result without
    /// negation.
    /// </summary>
    internal static unsafe bool awor(boost.spirit.qi.ere* a, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.eom* context, boost.spirit.qi.cvm* skipper, std.th* attr_) {
        return awox(*(boost.spirit.qi.toz*)a, first, last, context, skipper, attr_);
    }
    
    internal static unsafe boost.sx* awos(boost.sx* _Arg) {
        return _Arg;
    }
    
    /// <summary>
    /// Returns the pointer stored at offset 0 of fnk as an ece pointer.
    /// </summary>
    internal static unsafe boost.spirit.qi.ece* awow(boost.fnk* a) {
        return (boost.spirit.qi.ece*)*(int*)a;
    }
    
    internal static unsafe void* awoy(boost.sx* _It) {
        return _It;
    }
    
    /// <summary>
    /// Passes the expression pointer held at offset 0 of the visitor to awsl, with storage taken
    /// directly as the ToolCallStatement. internal_which is not checked here, unlike the
    /// convert_copy_into handlers further down.
    /// </summary>
    internal static unsafe void awpa(int internal_which, boost.detail.variant.assign_storage* visitor, void* storage, Mivetix.AST.ToolCallStatement* t, boost.sx.has_fallback_type_ _, int __) {
        awsl(((Mivetix.AST.ToolCallStatement*)(storage)), *(Mivetix.AST.ExpressionNode**)visitor);
    }
    
    /// <summary>
    /// Every parameter is ignored; the only effect is the call to ajjn.
    /// </summary>
    internal static unsafe void awpl(int _0, boost.detail.variant.assign_storage* _1, void* _2, boost.detail.variant.apply_visitor_unrolled* _3, boost.sx.has_fallback_type_ _4, int _5) {
        ajjn();
    }
    
    internal static unsafe void awpm(int _0, int _1, boost.detail.variant.assign_storage* _2, void* _3, boost.mpl.hb _4, boost.sx.has_fallback_type_ _5, boost.mpl.nh* _6, boost.detail.variant.ni* _7) {
        ajjn();
    }
    
    /// <summary>
    /// Hands the LetStatement case on to awqv with a fresh gy tag. The fallback and int arguments
    /// are dropped.
    /// </summary>
    internal static unsafe void awpo(int internal_which, boost.sx.assigner* visitor, void* storage, Mivetix.AST.LetStatement* t, boost.sx.has_fallback_type_ _, int __) {
        boost.mpl.gy gy1;
        awqv(internal_which, visitor, storage, t, gy1);
    }
    
    /// <summary>
    /// Same forwarding as awpo, for the IfStatement case through awqw.
    /// </summary>
    internal static unsafe void awpp(int internal_which, boost.sx.assigner* visitor, void* storage, Mivetix.AST.IfStatement* t, boost.sx.has_fallback_type_ _, int __) {
        boost.mpl.gy gy1;
        awqw(internal_which, visitor, storage, t, gy1);
    }
    
    /// <summary>
    /// ForStatement case of the assigner dispatch, forwarded to awqy.
    /// </summary>
    internal static unsafe void awpr(int internal_which, boost.sx.assigner* visitor, void* storage, Mivetix.AST.ForStatement* t, boost.sx.has_fallback_type_ _, int __) {
        boost.mpl.gy gy1;
        awqy(internal_which, visitor, storage, t, gy1);
    }
    
    /// <summary>
    /// DoUntilStatement case, forwarded to awqz.
    /// </summary>
    internal static unsafe void awps(int internal_which, boost.sx.assigner* visitor, void* storage, Mivetix.AST.DoUntilStatement* t, boost.sx.has_fallback_type_ _, int __) {
        boost.mpl.gy gy1;
        awqz(internal_which, visitor, storage, t, gy1);
    }
    
    internal static unsafe void awpt(int internal_which, boost.sx.assigner* visitor, void* storage, Mivetix.AST.DoWhileStatement* t, boost.sx.has_fallback_type_ _, int __) {
        boost.mpl.gy gy1;
        awra(internal_which, visitor, storage, t, gy1);
    }
    
    /// <summary>
    /// WhileWendStatement case, forwarded to awrb. awpv below does the same for RepeatStatement
    /// through awrc.
    /// </summary>
    internal static unsafe void awpu(int internal_which, boost.sx.assigner* visitor, void* storage, Mivetix.AST.WhileWendStatement* t, boost.sx.has_fallback_type_ _, int __) {
        boost.mpl.gy gy1;
        awrb(internal_which, visitor, storage, t, gy1);
    }
    
    internal static unsafe void awpv(int internal_which, boost.sx.assigner* visitor, void* storage, Mivetix.AST.RepeatStatement* t, boost.sx.has_fallback_type_ _, int __) {
        boost.mpl.gy gy1;
        awrc(internal_which, visitor, storage, t, gy1);
    }
    
    /// <summary>
    /// As with awpl, all arguments are ignored and ajjn is called.
    /// </summary>
    internal static unsafe void awpy(int _0, boost.sx.assigner* _1, void* _2, boost.detail.variant.apply_visitor_unrolled* _3, boost.sx.has_fallback_type_ _4, int _5) {
        ajjn();
    }
    
    internal static unsafe void awpz(int _0, int _1, boost.sx.assigner* _2, void* _3, boost.mpl.hb _4, boost.sx.has_fallback_type_ _5, boost.mpl.nh* _6, boost.detail.variant.ni* _7) {
        ajjn();
    }
    
    /// <summary>
    /// Stores the attribute pointer in the first word of a and returns a.
    /// </summary>
    internal static unsafe boost.spirit.fnl* awqa(boost.spirit.fnl* a, std.th* attribute) {
        *(std.th**)a = attribute;
        return a;
    }
    
    internal static unsafe boost.ug* awqb(boost.ug* a) {
        return a;
    }
    
    /// <summary>
    /// Stores in_car at offset 0 and returns a; in_cdr is not stored.
    /// </summary>
    internal static unsafe boost.fusion.fno* awqe(boost.fusion.fno* a, std.th* in_car, boost.fusion.nil_* in_cdr) {
        *(std.th**)a = in_car;
        return a;
    }
    
    /// <summary>
    /// Empty body; nothing is read or written.
    /// </summary>
    internal static unsafe void awqf(boost.fnm.dummy* a) {
    }
    
    /// <summary>
    /// Reads the word at offset 0 and clears its lowest bit before using it as a pointer, so
    /// whatever that bit holds is not part of the address. Example: a stored value of 0x1001 yields
    /// 0x1000.
    /// </summary>
    internal static unsafe boost.detail.function.fnp* awqg(boost.fnm* a) {
        return (boost.detail.function.fnp*)(*(int*)a & ~1);
    }
    
    /// <summary>
    /// Empty body; neither argument is touched.
    /// </summary>
    internal static unsafe void awqh(std.th* dest, std.th* _) {
    }
    
    /// <summary>
    /// Same effect as awpa: the expression pointer at offset 0 of the visitor is applied to storage
    /// as a ToolCallStatement. The first argument and the hb tag are unused.
    /// </summary>
    internal static unsafe void awqj(int _, boost.detail.variant.assign_storage* visitor, void* storage, Mivetix.AST.ToolCallStatement* _3, boost.mpl.hb _4) {
        awsl(((Mivetix.AST.ToolCallStatement*)(storage)), *(Mivetix.AST.ExpressionNode**)visitor);
    }
    
    internal static unsafe boost.spirit.fnl* awrf(boost.spirit.fnl* t) {
        return t;
    }
    
    internal static unsafe void awrg(std.th* _) {
    }
    
    /// <summary>
    /// Each of the awr* methods from here to awrq reads the expression pointer held at offset 0 of
    /// the assign_storage visitor. It passes that pointer to the statement-specific routine for
    /// lhs_content; here the routine is awsl, for ToolCallStatement.
    /// </summary>
    internal static unsafe void awri(boost.detail.variant.assign_storage* a, Mivetix.AST.ToolCallStatement* lhs_content, int _) {
        awsl(lhs_content, *(Mivetix.AST.ExpressionNode**)a);
    }
    
    /// <summary>
    /// LetStatement target, handled by awsm.
    /// </summary>
    internal static unsafe void awrj(boost.detail.variant.assign_storage* a, Mivetix.AST.LetStatement* lhs_content, int _) {
        awsm(lhs_content, *(Mivetix.AST.ExpressionNode**)a);
    }
    
    /// <summary>
    /// IfStatement target, handled by awsn.
    /// </summary>
    internal static unsafe void awrk(boost.detail.variant.assign_storage* a, Mivetix.AST.IfStatement* lhs_content, int _) {
        awsn(lhs_content, *(Mivetix.AST.ExpressionNode**)a);
    }
    
    /// <summary>
    /// ForStatement target, handled by awsp.
    /// </summary>
    internal static unsafe void awrm(boost.detail.variant.assign_storage* a, Mivetix.AST.ForStatement* lhs_content, int _) {
        awsp(lhs_content, *(Mivetix.AST.ExpressionNode**)a);
    }
    
    /// <summary>
    /// DoUntilStatement target, handled by awsr. awro and awrp follow for DoWhile and WhileWend.
    /// </summary>
    internal static unsafe void awrn(boost.detail.variant.assign_storage* a, Mivetix.AST.DoUntilStatement* lhs_content, int _) {
        awsr(lhs_content, *(Mivetix.AST.ExpressionNode**)a);
    }
    
    internal static unsafe void awro(boost.detail.variant.assign_storage* a, Mivetix.AST.DoWhileStatement* lhs_content, int _) {
        awss(lhs_content, *(Mivetix.AST.ExpressionNode**)a);
    }
    
    internal static unsafe void awrp(boost.detail.variant.assign_storage* a, Mivetix.AST.WhileWendStatement* lhs_content, int _) {
        awst(lhs_content, *(Mivetix.AST.ExpressionNode**)a);
    }
    
    /// <summary>
    /// RepeatStatement target, handled by awsu.
    /// </summary>
    internal static unsafe void awrq(boost.detail.variant.assign_storage* a, Mivetix.AST.RepeatStatement* lhs_content, int _) {
        awsu(lhs_content, *(Mivetix.AST.ExpressionNode**)a);
    }
    
    /// <summary>
    /// The bsn* accessors each return the statement pointer stored at offset 0 of their wrapper,
    /// from RepeatStatement here down to LetStatement in bsnq.
    /// </summary>
    internal static unsafe Mivetix.AST.RepeatStatement* bsnk(boost.detail.variant.vo* a) {
        return (Mivetix.AST.RepeatStatement*)*(int*)a;
    }
    
    internal static unsafe Mivetix.AST.WhileWendStatement* bsnl(boost.detail.variant.vn* a) {
        return (Mivetix.AST.WhileWendStatement*)*(int*)a;
    }
    
    internal static unsafe Mivetix.AST.DoWhileStatement* bsnm(boost.detail.variant.vm* a) {
        return (Mivetix.AST.DoWhileStatement*)*(int*)a;
    }
    
    internal static unsafe Mivetix.AST.DoUntilStatement* bsnn(boost.detail.variant.vl* a) {
        return (Mivetix.AST.DoUntilStatement*)*(int*)a;
    }
    
    internal static unsafe Mivetix.AST.ForStatement* bsno(boost.detail.variant.vk* a) {
        return (Mivetix.AST.ForStatement*)*(int*)a;
    }
    
    internal static unsafe Mivetix.AST.IfStatement* bsnp(boost.detail.variant.vj* a) {
        return (Mivetix.AST.IfStatement*)*(int*)a;
    }
    
    internal static unsafe Mivetix.AST.LetStatement* bsnq(boost.detail.variant.vi* a) {
        return (Mivetix.AST.LetStatement*)*(int*)a;
    }
    
    /// <summary>
    /// Builds a convert_copy_into visitor whose only field, at offset 0, is the destination storage
    /// address.
    /// </summary>
    internal static unsafe boost.sx.convert_copy_into* awtq(boost.sx.convert_copy_into* a, void* storage) {
        *(boost.sx**)a = (boost.sx*)storage;
        return a;
    }
    
    /// <summary>
    /// Overwrites the selector int at offset 0 of the variant; the content at offset 8 is left as
    /// it is.
    /// </summary>
    internal static unsafe void awtr(boost.sx* a, int which_arg) {
        *(int*)a = which_arg;
    }
    
    /// <summary>
    /// Dispatches a convert_copy_into visitor over the variant's content and returns awvq's result.
    /// The awv* handlers below show this is a per-type number from 1 to 6.
    /// </summary>
    internal static unsafe int awts(boost.sx* a, boost.sx.convert_copy_into* visitor) {
        
                int which = *(int*)a;
                int logical_which = ((which < 0) ? (-1 - which) : which);
                
        boost.sx.has_fallback_type_ _;
        boost.mpl.gy gy1;
        return awvq(which, logical_which, visitor, ((byte*)a + 8), gy1, _, 0, 0);
    }
    
    internal static unsafe Mivetix.AST.ToolCallStatement* awtt(Mivetix.AST.ToolCallStatement* t) {
        return t;
    }
    
    internal static unsafe boost.detail.variant.fnq* awtu(boost.detail.variant.fnq* a, boost.sx* lhs, int rhs_which, Mivetix.AST.LetStatement* rhs_content) {
        *(boost.sx**)a = lhs;
        *(int*)((byte*)a + 4) = rhs_which;
        *(Mivetix.AST.LetStatement**)((byte*)a + 8) = rhs_content;
        *(int*)((byte*)a + 12) = acao;
        return a;
    }
    
    /// <summary>
    /// Dispatches an fnq visitor built by one of the neighbouring builders over the variant at a.
    /// The selector and storage are split the same way as in awnx.
    /// </summary>
    internal static unsafe void awtv(boost.sx* a, boost.detail.variant.fnq* visitor) {
        
                int which = *(int*)a;
                int logical_which = ((which < 0) ? (-1 - which) : which);
                
        boost.sx.has_fallback_type_ _;
        boost.mpl.gy gy1;
        awvr(which, logical_which, visitor, ((byte*)a + 8), gy1, _, 0, 0);
    }
    
    /// <summary>
    /// Same layout as awtu, but the content pointer refers to the vi wrapper and offset 12 gets
    /// acah instead of acao.
    /// </summary>
    internal static unsafe boost.detail.variant.fnq* awtw(boost.detail.variant.fnq* a, boost.sx* lhs, int rhs_which, boost.detail.variant.vi* rhs_content) {
        *(boost.sx**)a = lhs;
        *(int*)((byte*)a + 4) = rhs_which;
        *(boost.detail.variant.vi**)((byte*)a + 8) = rhs_content;
        *(int*)((byte*)a + 12) = acah;
        return a;
    }
    
    /// <summary>
    /// IfStatement source; offset 12 gets acau.
    /// </summary>
    internal static unsafe boost.detail.variant.fnq* awtx(boost.detail.variant.fnq* a, boost.sx* lhs, int rhs_which, Mivetix.AST.IfStatement* rhs_content) {
        *(boost.sx**)a = lhs;
        *(int*)((byte*)a + 4) = rhs_which;
        *(Mivetix.AST.IfStatement**)((byte*)a + 8) = rhs_content;
        *(int*)((byte*)a + 12) = acau;
        return a;
    }
    
    /// <summary>
    /// vj-wrapped source; offset 12 gets acai.
    /// </summary>
    internal static unsafe boost.detail.variant.fnq* awty(boost.detail.variant.fnq* a, boost.sx* lhs, int rhs_which, boost.detail.variant.vj* rhs_content) {
        *(boost.sx**)a = lhs;
        *(int*)((byte*)a + 4) = rhs_which;
        *(boost.detail.variant.vj**)((byte*)a + 8) = rhs_content;
        *(int*)((byte*)a + 12) = acai;
        return a;
    }
    
    /// <summary>
    /// Identity: returns t unchanged.
    /// </summary>
    internal static unsafe Mivetix.AST.CallStatement* awtz(Mivetix.AST.CallStatement* t) {
        return t;
    }
    
    /// <summary>
    /// ForStatement source; offset 12 gets acap.
    /// </summary>
    internal static unsafe boost.detail.variant.fnq* awua(boost.detail.variant.fnq* a, boost.sx* lhs, int rhs_which, Mivetix.AST.ForStatement* rhs_content) {
        *(boost.sx**)a = lhs;
        *(int*)((byte*)a + 4) = rhs_which;
        *(Mivetix.AST.ForStatement**)((byte*)a + 8) = rhs_content;
        *(int*)((byte*)a + 12) = acap;
        return a;
    }
    
    internal static unsafe boost.detail.variant.fnq* awub(boost.detail.variant.fnq* a, boost.sx* lhs, int rhs_which, boost.detail.variant.vk* rhs_content) {
        *(boost.sx**)a = lhs;
        *(int*)((byte*)a + 4) = rhs_which;
        *(boost.detail.variant.vk**)((byte*)a + 8) = rhs_content;
        *(int*)((byte*)a + 12) = acaj;
        return a;
    }
    
    /// <summary>
    /// DoUntilStatement source; offset 12 gets acaq. awud stores the vl wrapper with acak.
    /// </summary>
    internal static unsafe boost.detail.variant.fnq* awuc(boost.detail.variant.fnq* a, boost.sx* lhs, int rhs_which, Mivetix.AST.DoUntilStatement* rhs_content) {
        *(boost.sx**)a = lhs;
        *(int*)((byte*)a + 4) = rhs_which;
        *(Mivetix.AST.DoUntilStatement**)((byte*)a + 8) = rhs_content;
        *(int*)((byte*)a + 12) = acaq;
        return a;
    }
    
    internal static unsafe boost.detail.variant.fnq* awud(boost.detail.variant.fnq* a, boost.sx* lhs, int rhs_which, boost.detail.variant.vl* rhs_content) {
        *(boost.sx**)a = lhs;
        *(int*)((byte*)a + 4) = rhs_which;
        *(boost.detail.variant.vl**)((byte*)a + 8) = rhs_content;
        *(int*)((byte*)a + 12) = acak;
        return a;
    }
    
    /// <summary>
    /// DoWhileStatement source with acar; awuf stores the vm wrapper with acal.
    /// </summary>
    internal static unsafe boost.detail.variant.fnq* awue(boost.detail.variant.fnq* a, boost.sx* lhs, int rhs_which, Mivetix.AST.DoWhileStatement* rhs_content) {
        *(boost.sx**)a = lhs;
        *(int*)((byte*)a + 4) = rhs_which;
        *(Mivetix.AST.DoWhileStatement**)((byte*)a + 8) = rhs_content;
        *(int*)((byte*)a + 12) = acar;
        return a;
    }
    
    internal static unsafe boost.detail.variant.fnq* awuf(boost.detail.variant.fnq* a, boost.sx* lhs, int rhs_which, boost.detail.variant.vm* rhs_content) {
        *(boost.sx**)a = lhs;
        *(int*)((byte*)a + 4) = rhs_which;
        *(boost.detail.variant.vm**)((byte*)a + 8) = rhs_content;
        *(int*)((byte*)a + 12) = acal;
        return a;
    }
    
    /// <summary>
    /// WhileWendStatement source with acas; awuh stores the vn wrapper with acam.
    /// </summary>
    internal static unsafe boost.detail.variant.fnq* awug(boost.detail.variant.fnq* a, boost.sx* lhs, int rhs_which, Mivetix.AST.WhileWendStatement* rhs_content) {
        *(boost.sx**)a = lhs;
        *(int*)((byte*)a + 4) = rhs_which;
        *(Mivetix.AST.WhileWendStatement**)((byte*)a + 8) = rhs_content;
        *(int*)((byte*)a + 12) = acas;
        return a;
    }
    
    internal static unsafe boost.detail.variant.fnq* awuh(boost.detail.variant.fnq* a, boost.sx* lhs, int rhs_which, boost.detail.variant.vn* rhs_content) {
        *(boost.sx**)a = lhs;
        *(int*)((byte*)a + 4) = rhs_which;
        *(boost.detail.variant.vn**)((byte*)a + 8) = rhs_content;
        *(int*)((byte*)a + 12) = acam;
        return a;
    }
    
    /// <summary>
    /// RepeatStatement source with acat; awuj stores the vo wrapper with acan.
    /// </summary>
    internal static unsafe boost.detail.variant.fnq* awui(boost.detail.variant.fnq* a, boost.sx* lhs, int rhs_which, Mivetix.AST.RepeatStatement* rhs_content) {
        *(boost.sx**)a = lhs;
        *(int*)((byte*)a + 4) = rhs_which;
        *(Mivetix.AST.RepeatStatement**)((byte*)a + 8) = rhs_content;
        *(int*)((byte*)a + 12) = acat;
        return a;
    }
    
    internal static unsafe boost.detail.variant.fnq* awuj(boost.detail.variant.fnq* a, boost.sx* lhs, int rhs_which, boost.detail.variant.vo* rhs_content) {
        *(boost.sx**)a = lhs;
        *(int*)((byte*)a + 4) = rhs_which;
        *(boost.detail.variant.vo**)((byte*)a + 8) = rhs_content;
        *(int*)((byte*)a + 12) = acan;
        return a;
    }
    
    /// <summary>
    /// Pre-split form of awts: takes the selector pair and storage address directly and returns
    /// awvq's result.
    /// </summary>
    internal static unsafe int awuk(int internal_which, int logical_which, boost.sx.convert_copy_into* visitor, void* storage) {
        boost.sx.has_fallback_type_ _;
        boost.mpl.gy gy1;
        return awvq(internal_which, logical_which, visitor, storage, gy1, _, 0, 0);
    }
    
    /// <summary>
    /// Reinterprets both untyped addresses as LetStatement and copies obj into addr through awva.
    /// </summary>
    internal static unsafe void awul(void* addr, void* obj) {
        awva(((Mivetix.AST.LetStatement*)(addr)), ((Mivetix.AST.LetStatement*)(obj)));
    }
    
    internal static unsafe void awum(int internal_which, int logical_which, boost.detail.variant.fnq* visitor, void* storage) {
        boost.sx.has_fallback_type_ _;
        boost.mpl.gy gy1;
        awvr(internal_which, logical_which, visitor, storage, gy1, _, 0, 0);
    }
    
    /// <summary>
    /// Writes 0 into the first int at addr and ignores obj. The other one-line zeroing helpers
    /// below behave the same.
    /// </summary>
    internal static unsafe void awun(void* addr, void* obj) {
        *(int*)addr = 0;
    }
    
    /// <summary>
    /// IfStatement counterpart of awul, copying through awvb.
    /// </summary>
    internal static unsafe void awuo(void* addr, void* obj) {
        awvb(((Mivetix.AST.IfStatement*)(addr)), ((Mivetix.AST.IfStatement*)(obj)));
    }
    
    internal static unsafe void awup(void* addr, void* obj) {
        *(int*)addr = 0;
    }
    
    /// <summary>
    /// ForStatement copy through awvc.
    /// </summary>
    internal static unsafe void awuq(void* addr, void* obj) {
        awvc(((Mivetix.AST.ForStatement*)(addr)), ((Mivetix.AST.ForStatement*)(obj)));
    }
    
    internal static unsafe void awur(void* addr, void* obj) {
        *(int*)addr = 0;
    }
    
    /// <summary>
    /// DoUntilStatement copy through awvd; awuu and awuw follow for DoWhile via awve and WhileWend
    /// via awvf.
    /// </summary>
    internal static unsafe void awus(void* addr, void* obj) {
        awvd(((Mivetix.AST.DoUntilStatement*)(addr)), ((Mivetix.AST.DoUntilStatement*)(obj)));
    }
    
    internal static unsafe void awut(void* addr, void* obj) {
        *(int*)addr = 0;
    }
    
    internal static unsafe void awuu(void* addr, void* obj) {
        awve(((Mivetix.AST.DoWhileStatement*)(addr)), ((Mivetix.AST.DoWhileStatement*)(obj)));
    }
    
    internal static unsafe void awuv(void* addr, void* obj) {
        *(int*)addr = 0;
    }
    
    internal static unsafe void awuw(void* addr, void* obj) {
        awvf(((Mivetix.AST.WhileWendStatement*)(addr)), ((Mivetix.AST.WhileWendStatement*)(obj)));
    }
    
    internal static unsafe void awux(void* addr, void* obj) {
        *(int*)addr = 0;
    }
    
    /// <summary>
    /// RepeatStatement copy through awvg.
    /// </summary>
    internal static unsafe void awuy(void* addr, void* obj) {
        awvg(((Mivetix.AST.RepeatStatement*)(addr)), ((Mivetix.AST.RepeatStatement*)(obj)));
    }
    
    internal static unsafe void awuz(void* addr, void* obj) {
        *(int*)addr = 0;
    }
    
    /// <summary>
    /// Passes the stored word to aopj only when it is nonzero; a zero word is skipped.
    /// </summary>
    internal static unsafe void awvh(std.fnr* a) {
        uint _Ptr = *(uint*)a;
        if ((_Ptr != 0)) {
            aopj(_Ptr);
        }
    }
    
    /// <summary>
    /// Returns a; _Al is not read.
    /// </summary>
    internal static unsafe std.tj* awvi(std.tj* a, std.tj* _Al) {
        return a;
    }
    
    /// <summary>
    /// Writes 0 into the first word of a and returns a for chaining. The second operand is never
    /// read, and the six operators after this one do the same for their own wrapper types.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe boost.detail.variant.vi* awvj(boost.detail.variant.vi* a, boost.detail.variant.vi* _) {
        *(int*)a = 0;
        return a;
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe boost.detail.variant.vj* awvk(boost.detail.variant.vj* a, boost.detail.variant.vj* _) {
        *(int*)a = 0;
        return a;
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe boost.detail.variant.vk* awvl(boost.detail.variant.vk* a, boost.detail.variant.vk* _) {
        *(int*)a = 0;
        return a;
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe boost.detail.variant.vl* awvm(boost.detail.variant.vl* a, boost.detail.variant.vl* _) {
        *(int*)a = 0;
        return a;
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe boost.detail.variant.vm* awvn(boost.detail.variant.vm* a, boost.detail.variant.vm* _) {
        *(int*)a = 0;
        return a;
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe boost.detail.variant.vn* awvo(boost.detail.variant.vn* a, boost.detail.variant.vn* _) {
        *(int*)a = 0;
        return a;
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe boost.detail.variant.vo* awvp(boost.detail.variant.vo* a, boost.detail.variant.vo* _) {
        *(int*)a = 0;
        return a;
    }
    
    /// <summary>
    /// Zeroes three consecutive words of a, at offsets 0, 4 and 8. The tag and _Val1 arguments are
    /// not stored.
    /// </summary>
    internal static unsafe std.tk* awvs(std.tk* a, std._One_then_variadic_args_t _, std.tj* _Val1) {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        *(int*)((byte*)a + 8) = 0;
        return a;
    }
    
    /// <summary>
    /// A non-negative selector means storage holds the LetStatement itself, so its address is
    /// passed. A negative selector means storage holds a pointer to it, which is read first. Both
    /// paths copy into the destination held at offset 0 of the visitor, and the fixed result 1
    /// identifies this case.
    /// </summary>
    internal static unsafe int awvu(int internal_which, boost.sx.convert_copy_into* visitor, void* storage, Mivetix.AST.LetStatement* t, boost.sx.has_fallback_type_ _, int __) {
        if ((internal_which >= 0)) {
            awva(*(Mivetix.AST.LetStatement**)visitor, ((Mivetix.AST.LetStatement*)(storage)));
        }
        else {
            awva(*(Mivetix.AST.LetStatement**)visitor, *(Mivetix.AST.LetStatement**)storage);
        }
        return 1;
    }
    
    /// <summary>
    /// Same two-way read as awvu for IfStatement, copying through awvb and returning 2.
    /// </summary>
    internal static unsafe int awvv(int internal_which, boost.sx.convert_copy_into* visitor, void* storage, Mivetix.AST.IfStatement* t, boost.sx.has_fallback_type_ _, int __) {
        if ((internal_which >= 0)) {
            awvb(*(Mivetix.AST.IfStatement**)visitor, ((Mivetix.AST.IfStatement*)(storage)));
        }
        else {
            awvb(*(Mivetix.AST.IfStatement**)visitor, *(Mivetix.AST.IfStatement**)storage);
        }
        return 2;
    }
    
    /// <summary>
    /// Copies the CallStatement from storage through awtp without checking the sign of
    /// internal_which, and returns 3.
    /// </summary>
    internal static unsafe int awvw(int internal_which, boost.sx.convert_copy_into* visitor, void* storage, Mivetix.AST.CallStatement* t, boost.sx.has_fallback_type_ _, int __) {
        awtp(*(boost.detail.variant.vi**)visitor, ((Mivetix.AST.CallStatement*)(storage)));
        return 3;
    }
    
    /// <summary>
    /// ForStatement case: in-place or pointer-held content as in awvu, copied through awvc, and
    /// returns 4.
    /// </summary>
    internal static unsafe int awvx(int internal_which, boost.sx.convert_copy_into* visitor, void* storage, Mivetix.AST.ForStatement* t, boost.sx.has_fallback_type_ _, int __) {
        if ((internal_which >= 0)) {
            awvc(*(Mivetix.AST.ForStatement**)visitor, ((Mivetix.AST.ForStatement*)(storage)));
        }
        else {
            awvc(*(Mivetix.AST.ForStatement**)visitor, *(Mivetix.AST.ForStatement**)storage);
        }
        return 4;
    }
    
    /// <summary>
    /// DoUntilStatement case through awvd, returning 5.
    /// </summary>
    internal static unsafe int awvy(int internal_which, boost.sx.convert_copy_into* visitor, void* storage, Mivetix.AST.DoUntilStatement* t, boost.sx.has_fallback_type_ _, int __) {
        if ((internal_which >= 0)) {
            awvd(*(Mivetix.AST.DoUntilStatement**)visitor, ((Mivetix.AST.DoUntilStatement*)(storage)));
        }
        else {
            awvd(*(Mivetix.AST.DoUntilStatement**)visitor, *(Mivetix.AST.DoUntilStatement**)storage);
        }
        return 5;
    }
    
    /// <summary>
    /// DoWhileStatement case through awve, returning 6; a negative selector again means storage
    /// holds a pointer to the statement.
    /// </summary>
    internal static unsafe int awvz(int internal_which, boost.sx.convert_copy_into* visitor, void* storage, Mivetix.AST.DoWhileStatement* t, boost.sx.has_fallback_type_ _, int __) {
        if ((internal_which >= 0)) {
            awve(*(Mivetix.AST.DoWhileStatement**)visitor, ((Mivetix.AST.DoWhileStatement*)(storage)));
        }
        else {
            awve(*(Mivetix.AST.DoWhileStatement**)visitor, *(Mivetix.AST.DoWhileStatement**)storage);
        }
        return 6;
    }
}
