/*
 * Holds the small helpers a do-until statement parser relies on: accessors into a DoUntilStatement
 * (body at byte offset 4, condition at 0x10), wrappers that unpack a four-word parse context and
 * pass it to awfp, awoh, awmh, awff and awfi, and two-word environment/actions records for phoenix
 * evaluation. Pointers are stored as 32-bit ints, so every offset here assumes four-byte pointers.
 * ConstructParseContext must fill a context (first, last, context, skipper at 0, 4, 8, 0x0c)
 * before FailsToParse reads it back. Element storage is three words (start, next, capacity end)
 * over 144-byte elements, sized by CalculateGrowth, Reserve and Allocate under one fixed count
 * bound.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

internal partial class Module1
{
    /// <summary>
    /// Copies the single stored word of i into a, so both refer to the same address, and returns a
    /// so the call can be chained.
    /// </summary>
    internal unsafe static boost.fusion.esa* ConstructEsaFromEuf(boost.fusion.esa* a, boost.fusion.euf* i) {
        *(int*)(a) = (int)(*(int*)(i));
        return a;
    }

    /// <summary>
    /// Reads the first word of i and reinterprets it as the address of an std.hv; nothing is
    /// copied.
    /// </summary>
    internal unsafe static std.hv* DerefEuu(boost.fusion.euu* i) {
        return (std.hv*)(*(int*)(i));
    }

    internal unsafe static std.th* PassThroughTh(std.th* val) {
        return val;
    }

    /// <summary>
    /// Same read as DerefEuu: the word at offset 0 of i becomes the returned pointer.
    /// </summary>
    internal unsafe static std.hv* DerefEuuCopy(boost.fusion.euu* i) {
        return (std.hv*)(*(int*)(i));
    }

    /// <summary>
    /// Returns the pointer held in the first word of i, viewed as an eof parser.
    /// </summary>
    internal unsafe static boost.spirit.qi.eof* DerefEuo(boost.fusion.euo* i) {
        return (boost.spirit.qi.eof*)(*(int*)(i));
    }

    /// <summary>
    /// Copies the word held by it into a, so the new position refers to whatever it refers to.
    /// </summary>
    internal unsafe static boost.fusion.euf* ConstructEufFromEtk(boost.fusion.euf* a, boost.fusion.etk* it) {
        *(int*)(a) = (int)(*(int*)(it));
        return a;
    }

    /// <summary>
    /// Adds 4 to the stored word, not to it itself: if it holds 0x2000 the result is 0x2004, the
    /// second field of the record it points at.
    /// </summary>
    internal unsafe static std.th* DerefEtkSecond(boost.fusion.etk* it) {
        return (std.th*)(*(int*)(it) + 4);
    }

    /// <summary>
    /// Stores the statement's own address in a, and the trailing int is ignored. Later reads such
    /// as DerefEufExpression add 0x10 to that stored address to reach the condition.
    /// </summary>
    internal unsafe static boost.fusion.euf* ConstructEufFromStatement(boost.fusion.euf* a, Mivetix.AST.DoUntilStatement* in_seq, int __unnamed001) {
        *(int*)(a) = (int)(in_seq);
        return a;
    }

    /// <summary>
    /// The body sits four bytes into a DoUntilStatement, so a statement at 0x3000 gives 0x3004.
    /// BodyOfStatement and AtBody compute the same address.
    /// </summary>
    internal unsafe static std.th* StatementBody(Mivetix.AST.DoUntilStatement* seq) {
        return (std.th*)(((byte*)seq) + 4);
    }

    internal unsafe static std.hv* PassThroughHv(boost.spirit.detail.eby* a, std.hv* x) {
        return x;
    }

    /// <summary>
    /// Returns true when the subject does not match. Context a was filled by ConstructParseContext,
    /// so its words are read back by the same offsets: skipper at 0x0c, context at 8, last at 4,
    /// first at 0. The component's first word goes to awfp with them, and the result is inverted.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool FailsToParse(boost.spirit.qi.detail.ebx* a, boost.spirit.qi.epy* component, boost.spirit.unused_type* attr) {
        boost.spirit.classic.cvk* b;
        boost.spirit.classic.cvk* c;
        boost.spirit.eom* d;
        boost.spirit.qi.cvm* e;
        e = (boost.spirit.qi.cvm*)(*(int*)(((byte*)a) + 0x0c));
        d = (boost.spirit.eom*)(*(int*)(((byte*)a) + 8));
        c = (boost.spirit.classic.cvk*)(*(int*)(((byte*)a) + 4));
        b = (boost.spirit.classic.cvk*)(*(int*)(a));
        return !awfp(*(int*)(component), b, c, d, e, attr);
    }

    internal unsafe static std.th* ForwardTh(std.th* value) {
        return value;
    }

    /// <summary>
    /// Forwards every argument to awff, appending a default hb tag value, and passes its result
    /// back unchanged.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ParseWithAttribute(boost.spirit.qi.eik* a, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.eom* context, boost.spirit.qi.cvm* skipper, std.th* attr_) {
        boost.mpl.hb unnamed_param = default(boost.mpl.hb);
        return awff(a, first, last, context, skipper, attr_, unnamed_param);
    }

    /// <summary>
    /// Does nothing: the attribute is dropped and dest is left as it was.
    /// </summary>
    internal unsafe static void IgnoreAttribute(std.th* dest, std.th* attr) {
    }

    /// <summary>
    /// The word in i is the address of a DoUntilStatement, and adding 0x10 gives its condition; a
    /// statement at 0x3000 yields 0x3010. The hb tag is unused.
    /// </summary>
    internal unsafe static Mivetix.AST.ExpressionNode* DerefEufExpression(boost.fusion.euf* i, boost.mpl.hb __unnamed001) {
        return (Mivetix.AST.ExpressionNode*)((*(int*)(i)) + 0x10);
    }

    /// <summary>
    /// Passes the first word of a, rather than a itself, to awfi together with the range, context,
    /// skipper and the expression to fill.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ParseReference(boost.spirit.qi.cuv* a, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.eom* context, boost.spirit.qi.cvm* skipper, Mivetix.AST.ExpressionNode* attr_) {
        return awfi(*(int*)(a), first, last, context, skipper, attr_);
    }

    /// <summary>
    /// Overload of ConstructEsaFromEuf with an unused hb tag; it copies the same word.
    /// </summary>
    internal unsafe static boost.fusion.esa* ConstructEsaFromEuf(boost.fusion.esa* a, boost.fusion.euf* i, boost.mpl.hb __unnamed001) {
        *(int*)(a) = (int)(*(int*)(i));
        return a;
    }

    /// <summary>
    /// Stores the expression's address in a's first word, so a refers to arg0 rather than holding a
    /// copy of it.
    /// </summary>
    internal unsafe static boost.fusion.eya* ConstructEya(boost.fusion.eya* a, Mivetix.AST.ExpressionNode* arg0) {
        *(int*)(a) = (int)(arg0);
        return a;
    }

    /// <summary>
    /// Takes two body pointers and does nothing with them.
    /// </summary>
    internal unsafe static void IgnorePair(std.th* A_0, std.th* A_1) {
    }

    /// <summary>
    /// Records arg0's address in a, as ConstructEya does for an expression.
    /// </summary>
    internal unsafe static boost.fusion.eyc* ConstructEyc(boost.fusion.eyc* a, std.th* arg0) {
        *(int*)(a) = (int)(arg0);
        return a;
    }

    internal unsafe static boost.fusion.eyd* ConstructEyd(boost.fusion.eyd* a, Mivetix.AST.ExpressionNode* arg0) {
        *(int*)(a) = (int)(arg0);
        return a;
    }

    internal unsafe static boost.fusion.eye* ConstructEye(boost.fusion.eye* a, std.th* arg0) {
        *(int*)(a) = (int)(arg0);
        return a;
    }

    /// <summary>
    /// Returns val untouched; a and the hb tag are ignored.
    /// </summary>
    internal unsafe static std.hv* PassThroughHvTagged(boost.spirit.detail.eby* a, std.hv* val, boost.mpl.hb __unnamed001) {
        return val;
    }

    /// <summary>
    /// Dereferences a to get the parser value handed to awfp; FailsToParse reaches awfp the same
    /// way and negates the answer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ParseSubject(boost.spirit.qi.epy* a, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.eom* context, boost.spirit.qi.cvm* skipper, boost.spirit.unused_type* attr_) {
        return awfp(*(int*)(a), first, last, context, skipper, attr_);
    }

    /// <summary>
    /// Same arithmetic as DerefEufExpression without the tag: the stored statement address plus
    /// 0x10.
    /// </summary>
    internal unsafe static Mivetix.AST.ExpressionNode* DerefEufExpressionUntagged(boost.fusion.euf* i) {
        return (Mivetix.AST.ExpressionNode*)((*(int*)(i)) + 0x10);
    }

    internal unsafe static boost.fusion.esa* ConstructEsaFromEufCopy(boost.fusion.esa* a, boost.fusion.euf* i) {
        *(int*)(a) = (int)(*(int*)(i));
        return a;
    }

    internal unsafe static boost.fusion.esa* ConstructEsaFromEufIterator(boost.fusion.esa* a, boost.fusion.euf* it) {
        *(int*)(a) = (int)(*(int*)(it));
        return a;
    }

    /// <summary>
    /// Iterator form of the same lookup: the stored statement address plus 0x10.
    /// </summary>
    internal unsafe static Mivetix.AST.ExpressionNode* DerefEufExpressionIterator(boost.fusion.euf* it) {
        return (Mivetix.AST.ExpressionNode*)((*(int*)(it)) + 0x10);
    }

    /// <summary>
    /// Reads the first word of a as the address of an ecw parser.
    /// </summary>
    internal unsafe static boost.spirit.qi.ecw* DerefEyf(boost.eyf* a) {
        return (boost.spirit.qi.ecw*)(*(int*)(a));
    }

    /// <summary>
    /// Returns the condition address, 0x10 past the statement start. ConditionOfStatement,
    /// AtCondition and the DerefEufExpression variants use this same offset, so a layout change
    /// must touch all of them.
    /// </summary>
    internal unsafe static Mivetix.AST.ExpressionNode* StatementCondition(Mivetix.AST.DoUntilStatement* seq) {
        return (Mivetix.AST.ExpressionNode*)(((byte*)seq) + 0x10);
    }

    /// <summary>
    /// Does nothing; no storage is released here.
    /// </summary>
    internal unsafe static void ReleaseTh(std.th* t) {
    }

    /// <summary>
    /// Packs the four parse inputs as 32-bit words in a fixed order: first at 0, last at 4, context
    /// at 8, skipper at 0x0c. FailsToParse and the awoh calls read the same offsets, so the order
    /// must not change.
    /// </summary>
    internal unsafe static boost.spirit.qi.detail.ebx* ConstructParseContext(boost.spirit.qi.detail.ebx* a, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.eom* context, boost.spirit.qi.cvm* skipper) {
        *(int*)(a) = (int)(first);
        *(int*)(((byte*)a) + 0x04) = (int)(last);
        *(int*)(((byte*)a) + 8) = (int)(context);
        *(int*)(((byte*)a) + 0x0c) = (int)(skipper);
        return a;
    }

    /// <summary>
    /// Builds a two-word record with the environment at 0 and the actions at 4. EnvOfEyg and
    /// StateOfEyg read word 0, and ActionsOfEyg reads word 4.
    /// </summary>
    internal unsafe static boost.phoenix.eyg* ConstructEyg(boost.phoenix.eyg* a, boost.phoenix.eyh* env, boost.phoenix.default_actions* actions) {
        *(int*)(a) = (int)(env);
        *(int*)(((byte*)a) + 4) = (int)(actions);
        return a;
    }

    /// <summary>
    /// Same two-word layout as ConstructEyg, for the eyl environment.
    /// </summary>
    internal unsafe static boost.phoenix.eyk* ConstructEyk(boost.phoenix.eyk* a, boost.phoenix.eyl* env, boost.phoenix.default_actions* actions) {
        *(int*)(a) = (int)(env);
        *(int*)(((byte*)a) + 4) = (int)(actions);
        return a;
    }

    internal unsafe static void ReleaseThCopy(std.th* A_0) {
    }

    internal unsafe static void ReleaseDummy(boost.eyn.dummy* a) {
    }

    /// <summary>
    /// Clears the lowest bit of the stored word before treating it as a pointer: a stored 0x5001
    /// yields 0x5000, and 0x5000 stays 0x5000.
    /// </summary>
    internal unsafe static boost.detail.function.eyp* UntaggedFunctionPointer(boost.eyn* a) {
        return (boost.detail.function.eyp*)((*(int*)(a)) & -2);
    }

    /// <summary>
    /// Copies the elements of _Right into a by passing _Right's start (word 0) and next (word 4) to
    /// awlo. When both arguments are the same object the call is skipped, so a's own range is never
    /// fed back into it; a is returned either way.
    /// </summary>
    internal unsafe static std.th* AssignVector(std.th* a, std.th* _Right) {
        if (a != _Right) {
            std.forward_iterator_tag unnamed_param = default(std.forward_iterator_tag);
            awlo(a, (boost.sx*)(*(int*)(_Right)), (boost.sx*)(*(int*)(((byte*)_Right) + 4)), unnamed_param);
        }
        return a;
    }

    /// <summary>
    /// Fills b with s at offset 0 and d at offset 4, the layout ConstructEyk writes; the dms
    /// argument is unused.
    /// </summary>
    internal unsafe static boost.phoenix.eyk* InitEykContext(boost.phoenix._context.fea* a, boost.phoenix.eyk* b, boost.phoenix.dms* __unnamed000, boost.phoenix.eyl* s, boost.phoenix.default_actions* d) {
        *(int*)(b) = (int)(s);
        *(int*)(((byte*)b) + 4) = (int)(d);
        return b;
    }

    /// <summary>
    /// The expression pointer itself is reinterpreted as the value, with no offset added.
    /// </summary>
    internal unsafe static boost.spirit.fdj* ValueOfDms(boost.proto._value.fia* a, boost.phoenix.dms* e, boost.phoenix.eyl* __unnamed001, boost.phoenix.default_actions* __unnamed002) {
        return (boost.spirit.fdj*)e;
    }

    internal unsafe static boost.mpl.edm* ChildOfEep(boost.proto.detail.fie.fih* a, boost.proto.exprns_.eep* e, boost.phoenix.eyl* s, boost.phoenix.default_actions* d) {
        return (boost.mpl.edm*)e;
    }

    /// <summary>
    /// Counterpart of InitEykContext for the eyh environment, with the same two-word layout.
    /// </summary>
    internal unsafe static boost.phoenix.eyg* InitEygContext(boost.phoenix._context.fdw* a, boost.phoenix.eyg* b, boost.phoenix.dms* __unnamed000, boost.phoenix.eyh* s, boost.phoenix.default_actions* d) {
        *(int*)(b) = (int)(s);
        *(int*)(((byte*)b) + 4) = (int)(d);
        return b;
    }

    internal unsafe static boost.spirit.fdj* ValueOfDmsForEyh(boost.proto._value.fhu* a, boost.phoenix.dms* e, boost.phoenix.eyh* __unnamed001, boost.phoenix.default_actions* __unnamed002) {
        return (boost.spirit.fdj*)e;
    }

    internal unsafe static boost.mpl.ceg* ChildOfEeo(boost.proto.detail.fie.fif* a, boost.proto.exprns_.eeo* e, boost.phoenix.eyh* s, boost.phoenix.default_actions* d) {
        return (boost.mpl.ceg*)e;
    }

    /// <summary>
    /// Unlike AssignVector there is no check for a and _Right being the same object; awlo always
    /// receives _Right's start and next words.
    /// </summary>
    internal unsafe static void AssignVectorTagged(std.th* a, std.th* _Right, std.ha __unnamed001) {
        std.forward_iterator_tag unnamed_param = default(std.forward_iterator_tag);
        awlo(a, (boost.sx*)(*(int*)(_Right)), (boost.sx*)(*(int*)(((byte*)_Right) + 4)), unnamed_param);
    }

    /// <summary>
    /// Returns the environment held in word 0 of the context s; e and d are unused.
    /// </summary>
    internal unsafe static boost.phoenix.eyl* StateOfEyk(boost.proto.fio.fja* a, boost.spirit.fdj* e, boost.phoenix.eyk* s, boost.phoenix.default_actions* d) {
        return (boost.phoenix.eyl*)(*(int*)(s));
    }

    /// <summary>
    /// Returns the initial value b unchanged; e, s and d play no part.
    /// </summary>
    internal unsafe static boost.spirit.fdj* FoldFdjForEyk(boost.proto.fjf.fji* a, boost.spirit.fdj* b, boost.spirit.fdj* e, boost.phoenix.eyk* s, boost.phoenix.default_actions* d) {
        return b;
    }

    internal unsafe static boost.mpl.edm* ChildOfEepFolded(boost.proto.fjk.fjq* a, boost.proto.exprns_.eep* e, boost.phoenix.eyl* s, boost.phoenix.default_actions* d) {
        return (boost.mpl.edm*)e;
    }

    internal unsafe static boost.phoenix.eyh* StateOfEyg(boost.proto.fio.fis* a, boost.spirit.fdj* e, boost.phoenix.eyg* s, boost.phoenix.default_actions* d) {
        return (boost.phoenix.eyh*)(*(int*)(s));
    }

    internal unsafe static boost.spirit.fdj* FoldFdjForEyg(boost.proto.fjf.fjg* a, boost.spirit.fdj* b, boost.spirit.fdj* e, boost.phoenix.eyg* s, boost.phoenix.default_actions* d) {
        return b;
    }

    internal unsafe static boost.mpl.ceg* ChildOfEeoFolded(boost.proto.fjk.fjm* a, boost.proto.exprns_.eeo* e, boost.phoenix.eyh* s, boost.phoenix.default_actions* d) {
        return (boost.mpl.ceg*)e;
    }

    /// <summary>
    /// Views the storage record itself as its allocator, so the same address comes back.
    /// </summary>
    internal unsafe static std.tj* AsAllocatorOfTh(std.th* a) {
        return (std.tj*)(a);
    }

    internal unsafe static boost.phoenix.eyk* PassStateEyk(boost.proto._state.enu* a, boost.spirit.fdj* __unnamed000, boost.phoenix.eyk* s, boost.phoenix.default_actions* __unnamed002) {
        return s;
    }

    internal unsafe static boost.mpl.edm* ValueOfEhx(boost.proto._value.fhz* a, boost.proto.exprns_.ehx* e, boost.phoenix.eyl* __unnamed001, boost.phoenix.default_actions* __unnamed002) {
        return (boost.mpl.edm*)e;
    }

    /// <summary>
    /// The left child starts at the node's first byte, so e is returned as is; RightOfEep gives the
    /// byte after it.
    /// </summary>
    internal unsafe static boost.proto.exprns_.ehx* LeftOfEep(boost.proto.fkc.fkf* a, boost.proto.exprns_.eep* e, boost.phoenix.eyl* __unnamed001, boost.phoenix.default_actions* __unnamed002) {
        return (boost.proto.exprns_.ehx*)e;
    }

    /// <summary>
    /// The right child lies one byte past the start of e: a node at 0x4000 yields 0x4001.
    /// </summary>
    internal unsafe static boost.phoenix.dkz* RightOfEep(boost.proto.fkh.fkk* a, boost.proto.exprns_.eep* e, boost.phoenix.eyl* __unnamed001, boost.phoenix.default_actions* __unnamed002) {
        return (boost.phoenix.dkz*)(((byte*)e) + 1);
    }

    internal unsafe static boost.phoenix.eyg* PassStateEyg(boost.proto._state.enq* a, boost.spirit.fdj* __unnamed000, boost.phoenix.eyg* s, boost.phoenix.default_actions* __unnamed002) {
        return s;
    }

    internal unsafe static boost.mpl.ceg* ValueOfEhl(boost.proto._value.fht* a, boost.proto.exprns_.ehl* e, boost.phoenix.eyh* __unnamed001, boost.phoenix.default_actions* __unnamed002) {
        return (boost.mpl.ceg*)e;
    }

    internal unsafe static boost.proto.exprns_.ehl* LeftOfEeo(boost.proto.fkc.fkd* a, boost.proto.exprns_.eeo* e, boost.phoenix.eyh* __unnamed001, boost.phoenix.default_actions* __unnamed002) {
        return (boost.proto.exprns_.ehl*)e;
    }

    internal unsafe static boost.phoenix.dkz* RightOfEeo(boost.proto.fkh.fki* a, boost.proto.exprns_.eeo* e, boost.phoenix.eyh* __unnamed001, boost.phoenix.default_actions* __unnamed002) {
        return (boost.phoenix.dkz*)(((byte*)e) + 1);
    }

    /// <summary>
    /// Same reinterpretation as AsAllocatorOfTh, for a tk record.
    /// </summary>
    internal unsafe static std.tj* AsAllocatorOfTk(std.tk* a) {
        return (std.tj*)(a);
    }

    /// <summary>
    /// Writes s and d into b at offsets 0 and 4; the dkz argument is unused.
    /// </summary>
    internal unsafe static boost.phoenix.eyk* InitEykContextFromDkz(boost.phoenix._context.fdz* a, boost.phoenix.eyk* b, boost.phoenix.dkz* __unnamed000, boost.phoenix.eyl* s, boost.phoenix.default_actions* d) {
        *(int*)(b) = (int)(s);
        *(int*)(((byte*)b) + 4) = (int)(d);
        return b;
    }

    internal unsafe static boost.spirit.fle* ValueOfDkz(boost.proto._value.fhy* a, boost.phoenix.dkz* e, boost.phoenix.eyl* __unnamed001, boost.phoenix.default_actions* __unnamed002) {
        return (boost.spirit.fle*)e;
    }

    internal unsafe static boost.phoenix.eyg* InitEygContextFromDkz(boost.phoenix._context.fdv* a, boost.phoenix.eyg* b, boost.phoenix.dkz* __unnamed000, boost.phoenix.eyh* s, boost.phoenix.default_actions* d) {
        *(int*)(b) = (int)(s);
        *(int*)(((byte*)b) + 4) = (int)(d);
        return b;
    }

    internal unsafe static boost.spirit.fle* ValueOfDkzForEyh(boost.proto._value.fhs* a, boost.phoenix.dkz* e, boost.phoenix.eyh* __unnamed001, boost.phoenix.default_actions* __unnamed002) {
        return (boost.spirit.fle*)e;
    }

    /// <summary>
    /// Reads the environment from word 0 of s, as StateOfEyk does.
    /// </summary>
    internal unsafe static boost.phoenix.eyl* StateOfEykFle(boost.proto.fio.fiy* a, boost.spirit.fle* e, boost.phoenix.eyk* s, boost.phoenix.default_actions* d) {
        return (boost.phoenix.eyl*)(*(int*)(s));
    }

    /// <summary>
    /// Returns b unchanged; the other arguments are unused.
    /// </summary>
    internal unsafe static boost.spirit.fle* FoldFleForEyk(boost.proto.flj.flm* a, boost.spirit.fle* b, boost.spirit.fle* e, boost.phoenix.eyk* s, boost.phoenix.default_actions* d) {
        return b;
    }

    internal unsafe static boost.phoenix.eyh* StateOfEygFle(boost.proto.fio.fiq* a, boost.spirit.fle* e, boost.phoenix.eyg* s, boost.phoenix.default_actions* d) {
        return (boost.phoenix.eyh*)(*(int*)(s));
    }

    internal unsafe static boost.spirit.fle* FoldFleForEyg(boost.proto.flj.flk* a, boost.spirit.fle* b, boost.spirit.fle* e, boost.phoenix.eyg* s, boost.phoenix.default_actions* d) {
        return b;
    }

    internal unsafe static boost.phoenix.eyk* PassStateEykFle(boost.proto._state.ent* a, boost.spirit.fle* __unnamed000, boost.phoenix.eyk* s, boost.phoenix.default_actions* __unnamed002) {
        return s;
    }

    internal unsafe static boost.phoenix.eyg* PassStateEygFle(boost.proto._state.enp* a, boost.spirit.fle* __unnamed000, boost.phoenix.eyg* s, boost.phoenix.default_actions* __unnamed002) {
        return s;
    }

    /// <summary>
    /// Stores the sequence address in a. The first component is then the word at that address and
    /// the second the word four bytes on, which is how AnyParses reads them.
    /// </summary>
    internal unsafe static boost.fusion.flo* ConstructFloFromEim(boost.fusion.flo* a, boost.fusion.eim* seq) {
        *(int*)(a) = (int)(seq);
        return a;
    }

    /// <summary>
    /// Writes nothing: the end position carries no data, and a is returned as given.
    /// </summary>
    internal unsafe static boost.fusion.ceq* ConstructCeqEnd(boost.fusion.ceq* a, boost.fusion.eim* seq) {
        return a;
    }

    /// <summary>
    /// Tries the components in order and stops at the first match. The word stored in first locates
    /// the component list; its first entry goes to awoh with f viewed as a parse context plus the
    /// extra word at offset 0x10 of f. On success true is returned at once; otherwise the entry
    /// four bytes further on goes to awmh, whose result is returned.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool AnyParses(boost.fusion.flo* first, boost.fusion.ceq* last, boost.spirit.qi.detail.ecb* f, boost.mpl.gy __unnamed003) {
        boost.spirit.qi.eoh* eoh1;
        boost.spirit.qi.ere* ere1;
        ere1 = (boost.spirit.qi.ere*)(*(int*)(first));
        if (awoh((boost.spirit.qi.detail.ebx*)f, ere1, *(int*)(((byte*)f) + 0x10)))
        {
            return true;
        }
        eoh1 = (boost.spirit.qi.eoh*)(*(int*)(first) + 4);
        return awmh(f, eoh1);
    }

    /// <summary>
    /// Word 0 of the context is its environment.
    /// </summary>
    internal unsafe static boost.phoenix.eyl* EnvOfEyk(boost.phoenix.eyk* ctx) {
        return (boost.phoenix.eyl*)(*(int*)(ctx));
    }

    /// <summary>
    /// Word 4 of the context is its actions pointer.
    /// </summary>
    internal unsafe static boost.phoenix.default_actions* ActionsOfEyk(boost.phoenix.eyk* ctx) {
        return (boost.phoenix.default_actions*)(*(int*)(((byte*)ctx) + 4));
    }

    internal unsafe static boost.phoenix.eyh* EnvOfEyg(boost.phoenix.eyg* ctx) {
        return (boost.phoenix.eyh*)(*(int*)(ctx));
    }

    internal unsafe static boost.phoenix.default_actions* ActionsOfEyg(boost.phoenix.eyg* ctx) {
        return (boost.phoenix.default_actions*)(*(int*)(((byte*)ctx) + 4));
    }

    internal unsafe static boost.proto.exprns_.eep* FirstOfEbp(boost.phoenix.ebp* e) {
        return (boost.proto.exprns_.eep*)(e);
    }

    /// <summary>
    /// The second operand sits two bytes into e, so a node at 0x4000 gives 0x4002; FirstOfEbp
    /// returns the start itself.
    /// </summary>
    internal unsafe static boost.phoenix.dms* SecondOfEbp(boost.phoenix.ebp* e) {
        return (boost.phoenix.dms*)(((byte*)e) + 2);
    }

    internal unsafe static boost.proto.exprns_.eeo* FirstOfEbq(boost.phoenix.ebq* e) {
        return (boost.proto.exprns_.eeo*)(e);
    }

    internal unsafe static boost.phoenix.dms* SecondOfEbq(boost.phoenix.ebq* e) {
        return (boost.phoenix.dms*)(((byte*)e) + 2);
    }

    internal unsafe static Mivetix.AST.DoUntilStatement* PassThroughStatement(Mivetix.AST.DoUntilStatement* t) {
        return t;
    }

    internal unsafe static boost.mpl.edm* PassThroughEdm(boost.mpl.edm* t) {
        return t;
    }

    /// <summary>
    /// Condition element: statement address plus 0x10, with the tag argument unused.
    /// </summary>
    internal unsafe static Mivetix.AST.ExpressionNode* AtCondition(boost.proto.functional.at* a, Mivetix.AST.DoUntilStatement* seq, boost.mpl.edm* __unnamed001) {
        return (Mivetix.AST.ExpressionNode*)(((byte*)seq) + 0x10);
    }

    internal unsafe static boost.mpl.ceg* PassThroughCeg(boost.mpl.ceg* t) {
        return t;
    }

    /// <summary>
    /// Body element: statement address plus 4.
    /// </summary>
    internal unsafe static std.th* AtBody(boost.proto.functional.at* a, Mivetix.AST.DoUntilStatement* seq, boost.mpl.ceg* __unnamed001) {
        return (std.th*)(((byte*)seq) + 4);
    }

    /// <summary>
    /// Returns _Val as given; nothing is moved.
    /// </summary>
    internal unsafe static std.th* MoveTh(std.th* _Val) {
        return _Val;
    }

    internal unsafe static boost.spirit.fdj* PassThroughFdj(boost.spirit.fdj* t) {
        return t;
    }

    internal unsafe static boost.phoenix.eyl* PassThroughEyl(boost.phoenix.eyl* t) {
        return t;
    }

    internal unsafe static boost.spirit.fdj* AsFdj(boost.phoenix.dms* e) {
        return (boost.spirit.fdj*)(e);
    }

    internal unsafe static boost.phoenix.eyh* PassThroughEyh(boost.phoenix.eyh* t) {
        return t;
    }

    /// <summary>
    /// Does nothing; no allocator state is exchanged.
    /// </summary>
    internal unsafe static void SwapAllocators(std.tj* _Left, std.tj* _Right) {
    }

    /// <summary>
    /// Hands the range [_First, _Last) straight to awlo with a forward-iterator tag.
    /// </summary>
    internal unsafe static void AssignVectorRange(std.th* a, boost.sx* _First, boost.sx* _Last) {
        std.forward_iterator_tag unnamed_param = default(std.forward_iterator_tag);
        awlo(a, _First, _Last, unnamed_param);
    }

    /// <summary>
    /// Reads the element pointer the iterator holds.
    /// </summary>
    internal unsafe static boost.sx* DerefSxIterator(boost.sx** _It) {
        return (boost.sx*)(*(int*)(_It));
    }

    internal unsafe static boost.phoenix.eyk* PassThroughEyk(boost.phoenix.eyk* t) {
        return t;
    }

    /// <summary>
    /// Returns word 0 of ctx, matching EnvOfEyk; a is unused.
    /// </summary>
    internal unsafe static boost.phoenix.eyl* EnvOfEykContext(boost.phoenix.functional.env* a, boost.phoenix.eyk* ctx) {
        return (boost.phoenix.eyl*)(*(int*)(ctx));
    }

    internal unsafe static void ReleaseFdj(boost.spirit.fdj* A_0) {
    }

    internal unsafe static void ReleaseEyk(boost.phoenix.eyk* A_0) {
    }

    internal unsafe static void ReleaseActions(boost.phoenix.default_actions* A_0) {
    }

    /// <summary>
    /// Returns a zero-initialised fdj value.
    /// </summary>
    internal unsafe static boost.spirit.fdj DefaultFdj() {
        boost.spirit.fdj unnamed = default(boost.spirit.fdj);
        return unnamed;
    }

    internal unsafe static boost.phoenix.eyg* PassThroughEyg(boost.phoenix.eyg* t) {
        return t;
    }

    internal unsafe static boost.phoenix.eyh* EnvOfEygContext(boost.phoenix.functional.env* a, boost.phoenix.eyg* ctx) {
        return (boost.phoenix.eyh*)(*(int*)(ctx));
    }

    internal unsafe static void ReleaseEyg(boost.phoenix.eyg* A_0) {
    }

    internal unsafe static boost.mpl.edm* AsEdm(boost.proto.exprns_.ehx* e) {
        return (boost.mpl.edm*)(e);
    }

    internal unsafe static boost.proto.exprns_.ehx* LeftChildOfEep(boost.proto.exprns_.eep* e) {
        return (boost.proto.exprns_.ehx*)(e);
    }

    /// <summary>
    /// Same one-byte offset as RightOfEep.
    /// </summary>
    internal unsafe static boost.phoenix.dkz* RightChildOfEep(boost.proto.exprns_.eep* e) {
        return (boost.phoenix.dkz*)(((byte*)e) + 1);
    }

    internal unsafe static boost.mpl.ceg* AsCeg(boost.proto.exprns_.ehl* e) {
        return (boost.mpl.ceg*)(e);
    }

    internal unsafe static boost.proto.exprns_.ehl* LeftChildOfEeo(boost.proto.exprns_.eeo* e) {
        return (boost.proto.exprns_.ehl*)(e);
    }

    internal unsafe static boost.phoenix.dkz* RightChildOfEeo(boost.proto.exprns_.eeo* e) {
        return (boost.phoenix.dkz*)(((byte*)e) + 1);
    }

    internal unsafe static boost.spirit.fle* PassThroughFle(boost.spirit.fle* t) {
        return t;
    }

    internal unsafe static boost.spirit.fle* AsFle(boost.phoenix.dkz* e) {
        return (boost.spirit.fle*)(e);
    }

    internal unsafe static void ReleaseFle(boost.spirit.fle* A_0) {
    }

    /// <summary>
    /// Returns a zero-initialised fle value.
    /// </summary>
    internal unsafe static boost.spirit.fle DefaultFle() {
        boost.spirit.fle unnamed = default(boost.spirit.fle);
        return unnamed;
    }

    /// <summary>
    /// Returns b; a is unused.
    /// </summary>
    internal unsafe static boost.spirit.fle* ForwardFle(boost.proto.detail.fml* a, boost.spirit.fle* b) {
        return b;
    }

    internal unsafe static boost.spirit.fdj* ForwardFdj(boost.proto.detail.fmm* a, boost.spirit.fdj* b) {
        return b;
    }

    /// <summary>
    /// Like ConstructCeqEnd, writes nothing and returns a.
    /// </summary>
    internal unsafe static boost.fusion.ceq* ConstructCeqEndCopy(boost.fusion.ceq* a, boost.fusion.eim* A_0) {
        return a;
    }

    internal unsafe static boost.fusion.flo* ConstructFloFromEimCopy(boost.fusion.flo* a, boost.fusion.eim* t) {
        *(int*)(a) = (int)(t);
        return a;
    }

    internal unsafe static boost.phoenix.dms* SecondOfEbpCopy(boost.phoenix.ebp* e) {
        return (boost.phoenix.dms*)(((byte*)e) + 2);
    }

    internal unsafe static boost.proto.exprns_.eep* FirstOfEbpCopy(boost.phoenix.ebp* e) {
        return (boost.proto.exprns_.eep*)(e);
    }

    internal unsafe static boost.phoenix.dms* SecondOfEbqCopy(boost.phoenix.ebq* e) {
        return (boost.phoenix.dms*)(((byte*)e) + 2);
    }

    internal unsafe static boost.proto.exprns_.eeo* FirstOfEbqCopy(boost.phoenix.ebq* e) {
        return (boost.proto.exprns_.eeo*)(e);
    }

    internal unsafe static boost.phoenix.dkz* RightChildOfEepCopy(boost.proto.exprns_.eep* e) {
        return (boost.phoenix.dkz*)(((byte*)e) + 1);
    }

    internal unsafe static boost.proto.exprns_.ehx* LeftChildOfEepCopy(boost.proto.exprns_.eep* e) {
        return (boost.proto.exprns_.ehx*)(e);
    }

    internal unsafe static boost.proto.exprns_.ehx* PassThroughEhx(boost.proto.exprns_.ehx* a) {
        return a;
    }

    internal unsafe static boost.phoenix.dkz* RightChildOfEeoCopy(boost.proto.exprns_.eeo* e) {
        return (boost.phoenix.dkz*)(((byte*)e) + 1);
    }

    internal unsafe static boost.proto.exprns_.ehl* LeftChildOfEeoCopy(boost.proto.exprns_.eeo* e) {
        return (boost.proto.exprns_.ehl*)(e);
    }

    internal unsafe static boost.proto.exprns_.ehl* PassThroughEhl(boost.proto.exprns_.ehl* a) {
        return a;
    }

    /// <summary>
    /// Reinterprets the dkz address as fmv without moving it.
    /// </summary>
    internal unsafe static boost.proto.exprns_.fmv* AsFmv(boost.phoenix.dkz* a) {
        return (boost.proto.exprns_.fmv*)(a);
    }

    internal unsafe static boost.proto.exprns_.fmw* AsFmw(boost.phoenix.dms* a) {
        return (boost.proto.exprns_.fmw*)(a);
    }

    internal unsafe static boost.fusion.flo* ConstructFloFromCons(boost.fusion.flo* a, boost.fusion.eim* in_cons) {
        *(int*)(a) = (int)(in_cons);
        return a;
    }

    internal unsafe static boost.proto.exprns_.eis* AsEis(boost.phoenix.ebp* a) {
        return (boost.proto.exprns_.eis*)(a);
    }

    internal unsafe static boost.proto.exprns_.eep* PassThroughEep(boost.proto.exprns_.eep* a) {
        return a;
    }

    internal unsafe static boost.proto.exprns_.eit* AsEit(boost.phoenix.ebq* a) {
        return (boost.proto.exprns_.eit*)(a);
    }

    internal unsafe static boost.proto.exprns_.eeo* PassThroughEeo(boost.proto.exprns_.eeo* a) {
        return a;
    }

    internal unsafe static boost.proto.exprns_.fmv* PassThroughFmv(boost.proto.exprns_.fmv* a) {
        return a;
    }

    internal unsafe static boost.proto.exprns_.fmw* PassThroughFmw(boost.proto.exprns_.fmw* a) {
        return a;
    }

    internal unsafe static boost.proto.exprns_.eis* PassThroughEis(boost.proto.exprns_.eis* a) {
        return a;
    }

    internal unsafe static boost.proto.exprns_.eit* PassThroughEit(boost.proto.exprns_.eit* a) {
        return a;
    }

    /// <summary>
    /// Reads the component pointer held in the first word of i.
    /// </summary>
    internal unsafe static boost.spirit.qi.ere* DerefFmx(boost.fusion.fmx* i) {
        return (boost.spirit.qi.ere*)(*(int*)(i));
    }

    /// <summary>
    /// Runs one component through awoh, using a as a parse context plus the word at offset 0x10 of
    /// a; this is the same call AnyParses makes first.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ParseComponent(boost.spirit.qi.detail.ecb* a, boost.spirit.qi.ere* component) {
        return awoh((boost.spirit.qi.detail.ebx*)a, component, *(int*)(((byte*)a) + 0x10));
    }

    /// <summary>
    /// Steps to the next element by adding 4 to the stored word: if i holds 0x6000, a ends up
    /// holding 0x6004. ParseLastComponent then reads its component from that word.
    /// </summary>
    internal unsafe static boost.fusion.fmy* AdvanceFlo(boost.fusion.fmy* a, boost.fusion.flo* i) {
        *(int*)(a) = (int)(*(int*)(i) + 4);
        return a;
    }

    /// <summary>
    /// Handles the last remaining component: the word in first is taken as its address and passed
    /// to awmh, whose answer is the result.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ParseLastComponent(boost.fusion.fmy* first, boost.fusion.ceq* last, boost.spirit.qi.detail.ecb* f, boost.mpl.gy __unnamed003) {
        boost.spirit.qi.eoh* eoh1;
        eoh1 = (boost.spirit.qi.eoh*)(*(int*)(first));
        return awmh(f, eoh1);
    }

    /// <summary>
    /// Word 0 holds the environment and word 4 the actions, as for EnvOfEyk and ActionsOfEyk.
    /// </summary>
    internal unsafe static boost.phoenix.eyl* EnvOfEykSequence(boost.phoenix.eyk* seq) {
        return (boost.phoenix.eyl*)(*(int*)(seq));
    }

    internal unsafe static boost.phoenix.default_actions* ActionsOfEykSequence(boost.phoenix.eyk* seq) {
        return (boost.phoenix.default_actions*)(*(int*)(((byte*)seq) + 4));
    }

    internal unsafe static boost.phoenix.eyh* EnvOfEygSequence(boost.phoenix.eyg* seq) {
        return (boost.phoenix.eyh*)(*(int*)(seq));
    }

    internal unsafe static boost.phoenix.default_actions* ActionsOfEygSequence(boost.phoenix.eyg* seq) {
        return (boost.phoenix.default_actions*)(*(int*)(((byte*)seq) + 4));
    }

    /// <summary>
    /// Condition at offset 0x10, consistent with StatementCondition and DerefEufExpression.
    /// </summary>
    internal unsafe static Mivetix.AST.ExpressionNode* ConditionOfStatement(Mivetix.AST.DoUntilStatement* seq) {
        return (Mivetix.AST.ExpressionNode*)(((byte*)seq) + 0x10);
    }

    internal unsafe static std.th* BodyOfStatement(Mivetix.AST.DoUntilStatement* seq) {
        return (std.th*)(((byte*)seq) + 4);
    }

    /// <summary>
    /// Does nothing; the range is not checked here.
    /// </summary>
    internal unsafe static void VerifyRange(boost.sx** _First, boost.sx** _Last) {
    }

    internal unsafe static boost.fusion.fmy* AdvanceFloCopy(boost.fusion.fmy* a, boost.fusion.flo* i) {
        *(int*)(a) = (int)(*(int*)(i) + 4);
        return a;
    }

    internal unsafe static boost.fusion.flo* AsFlo(boost.fusion.fmx* a) {
        return (boost.fusion.flo*)(a);
    }

    /// <summary>
    /// Copies three words and skips the first: a's words at 4, 8 and 0x0c become b's words at 0, 4
    /// and 8.
    /// </summary>
    internal unsafe static boost.phoenix.fmz* CopyEylArguments(boost.phoenix.eyl* a, boost.phoenix.fmz* b) {
        *(int*)(b) = *(int*)(((byte*)a) + 4);
        *(int*)(((byte*)b) + 4) = *(int*)(((byte*)a) + 8);
        *(int*)(((byte*)b) + 8) = *(int*)(((byte*)a) + 0x0c);
        return b;
    }

    /// <summary>
    /// Same three-word copy as CopyEylArguments, for an eyh source.
    /// </summary>
    internal unsafe static boost.phoenix.fna* CopyEyhArguments(boost.phoenix.eyh* a, boost.phoenix.fna* b) {
        *(int*)(b) = *(int*)(((byte*)a) + 4);
        *(int*)(((byte*)b) + 4) = *(int*)(((byte*)a) + 8);
        *(int*)(((byte*)b) + 8) = *(int*)(((byte*)a) + 0x0c);
        return b;
    }

    /// <summary>
    /// Stores the cons address in a.
    /// </summary>
    internal unsafe static boost.fusion.fmy* ConstructFmyFromCons(boost.fusion.fmy* a, boost.fusion.eio* in_cons) {
        *(int*)(a) = (int)(in_cons);
        return a;
    }

    /// <summary>
    /// Gets room for _Newcapacity elements and points the record at it. Start and next both become
    /// the new block, so the element count is zero, and capacity end is block plus _Newcapacity
    /// times 144. With 10 elements and a block at 0x8000, the words become 0x8000, 0x8000 and
    /// 0x85A0.
    /// </summary>
    internal unsafe static void Reserve(std.th* a, uint _Newcapacity) {
        boost.sx* unnamed;
        unnamed = Allocate((std.tj*)(a), _Newcapacity);
        *(int*)(a) = (int)(unnamed);
        *(int*)(((byte*)a) + 4) = (int)(unnamed);
        *(int*)(((byte*)a) + 8) = (int)_Newcapacity * 144 + (int)(unnamed);
    }

    /// <summary>
    /// Capacity is (capacity end minus start) / 144, and growth adds half again: capacity 10 gives
    /// 10 + 5 = 15, and a request for 20 then returns 20 because 15 is smaller. The test compares
    /// against the room left under the bound before adding, so the sum never passes it. At capacity
    /// 20,000,000 the half is 10,000,000, the remaining room 19,826,161 is smaller, and the bound
    /// itself is returned.
    /// </summary>
    internal unsafe static uint CalculateGrowth(std.th* a, uint _Newsize) {
        uint oldCapacity;
        uint newCapacity;
        uint minNewCapacity;
        oldCapacity = (uint)((*(int*)(((byte*)a) + 8) - *(int*)(a)) / 144);
        minNewCapacity = (uint)(oldCapacity >> 1);
        if (oldCapacity > 29826161u - minNewCapacity)
        {
            return 29826161u;
        }
        else
        {
            newCapacity = minNewCapacity + oldCapacity;
            return newCapacity < _Newsize ? _Newsize : newCapacity;
        }
    }

    /// <summary>
    /// The fixed element bound, the same one CalculateGrowth, AllocatorMaxSize and Allocate use.
    /// </summary>
    internal unsafe static uint MaxSize(std.th* a) {
        return 29826161u;
    }

    /// <summary>
    /// Counts elements between start and capacity end: 1440 bytes apart gives 10.
    /// </summary>
    internal unsafe static uint Capacity(std.th* a) {
        return (uint)((*(int*)(((byte*)a) + 8) - *(int*)(a)) / 144);
    }

    internal unsafe static uint AllocatorMaxSize(std.tj* A_0) {
        return 29826161u;
    }

    internal unsafe static boost.sx* Allocate(std.tj* a, uint _Count) {
        uint num;
        void* block;
        if (_Count > 29826161u)
        {
            ajhi();
        }
        num = _Count * 144u;
        if (num >= 0x1000)
        {
            block = (void*)ajqv(num);
        }
        else if (num != 0)
        {
            block = (void*)@new(num);
        }
        else
        {
            block = null;
        }
        return (boost.sx*)block;
    }

    /// <summary>
    /// Reads the component pointer stored in the first word of i.
    /// </summary>
    internal unsafe static boost.spirit.qi.ere* DerefFlo(boost.fusion.flo* i) {
        return (boost.spirit.qi.ere*)(*(int*)(i));
    }

    /// <summary>
    /// Same call as ParseComponent; the hb tag is unused.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ParseComponentTagged(boost.spirit.qi.detail.ecb* a, boost.spirit.qi.ere* component, boost.mpl.hb __unnamed001) {
        return awoh((boost.spirit.qi.detail.ebx*)a, component, *(int*)(((byte*)a) + 0x10));
    }

    internal unsafe static boost.spirit.qi.eoh* DerefFnb(boost.fusion.fnb* i) {
        return (boost.spirit.qi.eoh*)(*(int*)(i));
    }

    /// <summary>
    /// Writes nothing and returns a.
    /// </summary>
    internal unsafe static boost.fusion.ceq* ConstructCeqFromFmy(boost.fusion.ceq* a, boost.fusion.fmy* i) {
        return a;
    }

    /// <summary>
    /// Reached when the iteration is at its end: with no component left, none has matched, so the
    /// answer is false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool NoneParsesAtEnd(boost.fusion.ceq* A_0, boost.fusion.ceq* A_1, boost.spirit.qi.detail.ecb* A_2, boost.mpl.hb A_3) {
        return false;
    }
}
