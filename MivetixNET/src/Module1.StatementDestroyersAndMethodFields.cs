/*
 * Low-level helpers for statement and expression nodes, working through raw addresses and fixed
 * byte offsets. Destroyer callbacks and flag-taking teardown routines release loop, let, if, for
 * and tool-call statements, either in place or through one stored pointer. In the flag-taking
 * routines, bit 0 of flags decides whether delete is then called with the object's byte size.
 * Method and ToolMethodArgument fields are read and written at fixed offsets, and an optional
 * ExpressionNode is kept as an engaged byte at offset 0 with the node at offset 8. Variant visits
 * decode a stored which value, where a negative w stands for -1 - w, then switch on it to move,
 * swap or assign the held alternative.
 */
using System;

internal partial class Module1
{
    /// <summary>
    /// Destroyer for the alternative that holds a DoWhileStatement through a pointer in its first
    /// word. A null pointer is skipped; otherwise asoi is called with flag 1. The self and trailing
    /// int arguments are not read.
    /// </summary>
    internal static unsafe void asnr(boost.detail.variant.destroyer* self, boost.detail.variant.vm* operand, int unused)
    {
        Mivetix.AST.DoWhileStatement* statement = *(Mivetix.AST.DoWhileStatement**)operand;
        if (statement != null)
        {
            asoi(statement, 1U);
        }
    }

    /// <summary>
    /// Reinterprets raw variant storage as the statement type with no offset, so the statement must
    /// begin at the storage address.
    /// </summary>
    internal static unsafe Mivetix.AST.WhileWendStatement* bsne(void* storage)
    {
        return (Mivetix.AST.WhileWendStatement*)storage;
    }

    /// <summary>
    /// Destroyer for a WhileWendStatement held directly in the storage. It passes flag 0 to asok,
    /// whereas asnt, which reaches the statement through a stored pointer, passes 1.
    /// </summary>
    internal static unsafe void asns(boost.detail.variant.destroyer* self, Mivetix.AST.WhileWendStatement* operand, int unused)
    {
        asok(operand, 0U);
    }

    internal static unsafe boost.detail.variant.vn* bsnf(void* storage)
    {
        return (boost.detail.variant.vn*)storage;
    }

    /// <summary>
    /// Same pattern as asnr for WhileWendStatement: read the first word as a statement pointer and,
    /// when it is non-null, call asok with flag 1.
    /// </summary>
    internal static unsafe void asnt(boost.detail.variant.destroyer* self, boost.detail.variant.vn* operand, int unused)
    {
        Mivetix.AST.WhileWendStatement* statement = *(Mivetix.AST.WhileWendStatement**)operand;
        if (statement != null)
        {
            asok(statement, 1U);
        }
    }

    internal static unsafe Mivetix.AST.RepeatStatement* bsng(void* storage)
    {
        return (Mivetix.AST.RepeatStatement*)storage;
    }

    /// <summary>
    /// In-place RepeatStatement destroyer; like asns, it passes flag 0 because the statement
    /// occupies the storage itself.
    /// </summary>
    internal static unsafe void asnu(boost.detail.variant.destroyer* self, Mivetix.AST.RepeatStatement* operand, int unused)
    {
        asom(operand, 0U);
    }

    internal static unsafe boost.detail.variant.vo* bsnh(void* storage)
    {
        return (boost.detail.variant.vo*)storage;
    }

    /// <summary>
    /// Pointer-held RepeatStatement destroyer; a null first word means there is nothing to tear
    /// down.
    /// </summary>
    internal static unsafe void asnv(boost.detail.variant.destroyer* self, boost.detail.variant.vo* operand, int unused)
    {
        Mivetix.AST.RepeatStatement* statement = *(Mivetix.AST.RepeatStatement**)operand;
        if (statement != null)
        {
            asom(statement, 1U);
        }
    }

    internal static unsafe Mivetix.AST.ContinueStatement* bsni(void* storage)
    {
        return (Mivetix.AST.ContinueStatement*)storage;
    }

    /// <summary>
    /// ContinueStatement has no teardown step here, so destroying this alternative leaves the
    /// storage untouched.
    /// </summary>
    internal static unsafe void asnw(boost.detail.variant.destroyer* self, Mivetix.AST.ContinueStatement* operand, int unused)
    {
    }

    internal static unsafe Mivetix.AST.ExitStatement* bsnj(void* storage)
    {
        return (Mivetix.AST.ExitStatement*)storage;
    }

    /// <summary>
    /// ExitStatement destroyer, which is empty in the same way as the ContinueStatement one.
    /// </summary>
    internal static unsafe void asnx(boost.detail.variant.destroyer* self, Mivetix.AST.ExitStatement* operand, int unused)
    {
    }

    /// <summary>
    /// Teardown with an optional delete: asoo runs first, then delete is called with the statement
    /// size of 64 bytes only when bit 0 of flags is set. Self is returned in both cases, so after
    /// flag 1 the caller should use it only as an address.
    /// </summary>
    internal static unsafe void* asny(Mivetix.AST.ToolCallStatement* self, uint flags)
    {
        asoo(self);
        if ((flags & 1U) != 0U)
        {
            delete(self, 64U);
        }
        return self;
    }

    /// <summary>
    /// LetStatement version of the same shape, using asop and an object size of 80 bytes.
    /// </summary>
    internal static unsafe void* asnz(Mivetix.AST.LetStatement* self, uint flags)
    {
        asop(self);
        if ((flags & 1U) != 0U)
        {
            delete(self, 80U);
        }
        return self;
    }

    /// <summary>
    /// Wrapper teardown: aspd releases the LetStatement the wrapper points to, then the 4-byte
    /// wrapper itself is deleted when bit 0 of flags is set. The inner object has to go first
    /// because its pointer is read from the wrapper's memory.
    /// </summary>
    internal static unsafe void* asoa(boost.detail.variant.vi* self, uint flags)
    {
        aspd(self);
        if ((flags & 1U) != 0U)
        {
            delete(self, 4U);
        }
        return self;
    }

    /// <summary>
    /// IfStatement version, with asoq as the teardown and 80 as the byte size passed to delete.
    /// </summary>
    internal static unsafe void* asob(Mivetix.AST.IfStatement* self, uint flags)
    {
        asoq(self);
        if ((flags & 1U) != 0U)
        {
            delete(self, 80U);
        }
        return self;
    }

    /// <summary>
    /// Wrapper around an IfStatement pointer; aspc deletes the pointee, then the 4-byte wrapper is
    /// deleted if bit 0 is set.
    /// </summary>
    internal static unsafe void* asoc(boost.detail.variant.vj* self, uint flags)
    {
        aspc(self);
        if ((flags & 1U) != 0U)
        {
            delete(self, 4U);
        }
        return self;
    }

    /// <summary>
    /// ForStatement teardown with a 136-byte object size; aspb performs the same asos-then-delete
    /// pair inline for a pointer-held ForStatement.
    /// </summary>
    internal static unsafe void* asoe(Mivetix.AST.ForStatement* self, uint flags)
    {
        asos(self);
        if ((flags & 1U) != 0U)
        {
            delete(self, 136U);
        }
        return self;
    }

    /// <summary>
    /// Wrapper around a ForStatement pointer, handled like asoc.
    /// </summary>
    internal static unsafe void* asof(boost.detail.variant.vk* self, uint flags)
    {
        aspb(self);
        if ((flags & 1U) != 0U)
        {
            delete(self, 4U);
        }
        return self;
    }

    /// <summary>
    /// Reads the DoUntilStatement pointer before any delete of the wrapper, because the wrapper's
    /// first word is the only place the pointer is kept. The inner statement is passed flag 1 to
    /// asog, then the 4-byte wrapper is deleted only if bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* asoh(boost.detail.variant.vl* self, uint flags)
    {
        Mivetix.AST.DoUntilStatement* statement = *(Mivetix.AST.DoUntilStatement**)self;
        if (statement != null)
        {
            asog(statement, 1U);
        }
        if ((flags & 1U) != 0U)
        {
            delete(self, 4U);
        }
        return self;
    }

    /// <summary>
    /// DoWhileStatement counterpart of asoh, destroying the pointee with asoi.
    /// </summary>
    internal static unsafe void* asoj(boost.detail.variant.vm* self, uint flags)
    {
        Mivetix.AST.DoWhileStatement* statement = *(Mivetix.AST.DoWhileStatement**)self;
        if (statement != null)
        {
            asoi(statement, 1U);
        }
        if ((flags & 1U) != 0U)
        {
            delete(self, 4U);
        }
        return self;
    }

    /// <summary>
    /// WhileWendStatement counterpart of asoh, destroying the pointee with asok.
    /// </summary>
    internal static unsafe void* asol(boost.detail.variant.vn* self, uint flags)
    {
        Mivetix.AST.WhileWendStatement* statement = *(Mivetix.AST.WhileWendStatement**)self;
        if (statement != null)
        {
            asok(statement, 1U);
        }
        if ((flags & 1U) != 0U)
        {
            delete(self, 4U);
        }
        return self;
    }

    /// <summary>
    /// RepeatStatement counterpart of asoh, destroying the pointee with asom.
    /// </summary>
    internal static unsafe void* ason(boost.detail.variant.vo* self, uint flags)
    {
        Mivetix.AST.RepeatStatement* statement = *(Mivetix.AST.RepeatStatement**)self;
        if (statement != null)
        {
            asom(statement, 1U);
        }
        if ((flags & 1U) != 0U)
        {
            delete(self, 4U);
        }
        return self;
    }

    /// <summary>
    /// Plain destructor of the RepeatStatement wrapper: it releases the pointee but never deletes
    /// the wrapper, so the caller keeps ownership of the wrapper's memory.
    /// </summary>
    internal static unsafe void asox(boost.detail.variant.vo* self)
    {
        Mivetix.AST.RepeatStatement* statement = *(Mivetix.AST.RepeatStatement**)self;
        if (statement != null)
        {
            asom(statement, 1U);
        }
    }

    /// <summary>
    /// Plain destructor of the WhileWendStatement wrapper, mirroring asox.
    /// </summary>
    internal static unsafe void asoy(boost.detail.variant.vn* self)
    {
        Mivetix.AST.WhileWendStatement* statement = *(Mivetix.AST.WhileWendStatement**)self;
        if (statement != null)
        {
            asok(statement, 1U);
        }
    }

    /// <summary>
    /// Plain destructor of the DoWhileStatement wrapper, mirroring asox.
    /// </summary>
    internal static unsafe void asoz(boost.detail.variant.vm* self)
    {
        Mivetix.AST.DoWhileStatement* statement = *(Mivetix.AST.DoWhileStatement**)self;
        if (statement != null)
        {
            asoi(statement, 1U);
        }
    }

    /// <summary>
    /// Plain destructor of the DoUntilStatement wrapper, mirroring asox.
    /// </summary>
    internal static unsafe void aspa(boost.detail.variant.vl* self)
    {
        Mivetix.AST.DoUntilStatement* statement = *(Mivetix.AST.DoUntilStatement**)self;
        if (statement != null)
        {
            asog(statement, 1U);
        }
    }

    /// <summary>
    /// Releases the held ForStatement by running asos and then delete with 136 bytes, which has the
    /// same effect as asoe with flag 1.
    /// </summary>
    internal static unsafe void aspb(boost.detail.variant.vk* self)
    {
        Mivetix.AST.ForStatement* statement = *(Mivetix.AST.ForStatement**)self;
        if (statement != null)
        {
            asos(statement);
            delete(statement, 136U);
        }
    }

    /// <summary>
    /// Releases the held IfStatement with asoq and an 80-byte delete.
    /// </summary>
    internal static unsafe void aspc(boost.detail.variant.vj* self)
    {
        Mivetix.AST.IfStatement* statement = *(Mivetix.AST.IfStatement**)self;
        if (statement != null)
        {
            asoq(statement);
            delete(statement, 80U);
        }
    }

    /// <summary>
    /// Releases the held LetStatement with asop and an 80-byte delete.
    /// </summary>
    internal static unsafe void aspd(boost.detail.variant.vi* self)
    {
        Mivetix.AST.LetStatement* statement = *(Mivetix.AST.LetStatement**)self;
        if (statement != null)
        {
            asop(statement);
            delete(statement, 80U);
        }
    }

    /// <summary>
    /// Initialises the visitor by storing the destination storage address in its first word; the
    /// dispatch routines later read that word back.
    /// </summary>
    internal static unsafe boost.anc.convert_copy_into* aspe(boost.anc.convert_copy_into* self, void* storage)
    {
        *(void**)self = storage;
        return self;
    }

    /// <summary>
    /// Decodes the which value at offset 0. A negative value w means logical index -1 - w, so -3
    /// gives 2 while 2 stays 2. The alternative's storage starts 4 bytes past the which field, and
    /// both the raw and decoded indices are passed on to asph.
    /// </summary>
    internal static unsafe int aspf(boost.anc* self, boost.anc.convert_copy_into* visitor)
    {
        int internalWhich = *(int*)self;
        int logicalWhich = (internalWhich < 0) ? (-1 - internalWhich) : internalWhich;
        boost.anc.has_fallback_type_ fallbackTag = default(boost.anc.has_fallback_type_);
        boost.mpl.gy dispatchTag = default(boost.mpl.gy);
        return asph(internalWhich, logicalWhich, visitor, (byte*)self + 4, dispatchTag, fallbackTag, null, null);
    }

    /// <summary>
    /// Entry point for callers that have already decoded which and located the storage; it only
    /// adds the two tag values before calling asph.
    /// </summary>
    internal static unsafe int aspg(int internal_which, int logical_which, boost.anc.convert_copy_into* visitor, void* storage)
    {
        boost.anc.has_fallback_type_ fallbackTag = default(boost.anc.has_fallback_type_);
        boost.mpl.gy dispatchTag = default(boost.mpl.gy);
        return asph(internal_which, logical_which, visitor, storage, dispatchTag, fallbackTag, null, null);
    }

    /// <summary>
    /// Calls ajjn and returns 0 without reading the visitor or the storage.
    /// </summary>
    internal static unsafe int aspl(int internalWhich, boost.anc.convert_copy_into* visitor, void* storage, boost.detail.variant.apply_visitor_unrolled* unrolledTag, boost.anc.has_fallback_type_ fallbackTag, int unused)
    {
        ajjn();
        return 0;
    }

    /// <summary>
    /// Same body as aspl: ajjn followed by a result of 0.
    /// </summary>
    internal static unsafe int aspm(int internalWhich, int logicalWhich, boost.anc.convert_copy_into* visitor, void* storage, boost.mpl.hb stepTag, boost.anc.has_fallback_type_ fallbackTag, boost.mpl.nh* unusedStep, boost.detail.variant.ni* unusedType)
    {
        ajjn();
        return 0;
    }

    /// <summary>
    /// Ignores the size and returns the given address, so no memory is obtained here and the object
    /// is built in storage the caller supplies.
    /// </summary>
    internal static unsafe void* @new(uint size, void* _Where, dx.__clr_placement_new_t placementTag)
    {
        return _Where;
    }

    /// <summary>
    /// Stores the result of bsdq(true) in the word at offset 4 of the locale.
    /// </summary>
    internal static unsafe std.locale* ajim(std.locale* self)
    {
        *(std.locale._Locimp**)((byte*)self + 4) = bsdq(true);
        return self;
    }

    /// <summary>
    /// The locale sits 4 bytes into the classifier object, and asuh is called on that embedded
    /// locale.
    /// </summary>
    internal static unsafe void asuk(boost.algorithm.detail.is_classifiedF* self)
    {
        asuh((std.locale*)((byte*)self + 4));
    }

    /// <summary>
    /// The argument's value type is the int at offset 0, reinterpreted as the enum.
    /// </summary>
    internal static unsafe Mivetix.ValueType.Type asum(Mivetix.ToolMethodArgument* self)
    {
        return (Mivetix.ValueType.Type)(*(int*)self);
    }

    /// <summary>
    /// Method layout as used in this file: boost.abk at offset 8, strings at 40, 84 and 112, tool
    /// method type at 64, value type at 68, argument vector at 72, the int methodSet at 108 and an
    /// optional expression at 136.
    /// </summary>
    internal static unsafe boost.abk* asuo(Mivetix.Method* self)
    {
        return (boost.abk*)((byte*)self + 8);
    }

    internal static unsafe boost.bag* asup(Mivetix.Method* self)
    {
        return (boost.bag*)((byte*)self + 136);
    }

    /// <summary>
    /// Writes the int at offset 108, the same field that asuy reads.
    /// </summary>
    internal static unsafe void asuq(Mivetix.Method* self, int methodSet)
    {
        *(int*)((byte*)self + 108) = methodSet;
    }

    /// <summary>
    /// Assigns the description through alcx into the string at offset 84, the field that asva
    /// returns.
    /// </summary>
    internal static unsafe void asur(Mivetix.Method* self, std.hv* description)
    {
        alcx((std.hv*)((byte*)self + 84), description);
    }

    /// <summary>
    /// Field-by-field copy of a ToolMethodArgument: the type int at 0, a string at 4, a boost.gx at
    /// 32 through alrz, and a second string at 64. Each string is skipped when both addresses are
    /// equal, so assigning an argument to itself leaves its text unchanged instead of running ajmn
    /// on the source before copying.
    /// </summary>
    internal static unsafe Mivetix.ToolMethodArgument* asuu(Mivetix.ToolMethodArgument* self, Mivetix.ToolMethodArgument* other)
    {
        *(int*)self = *(int*)other;
        std.hv* sourceText = (std.hv*)((byte*)other + 4);
        std.hv* targetText = (std.hv*)((byte*)self + 4);
        if (targetText != sourceText)
        {
            ajmn(targetText);
            ajmq(targetText, sourceText);
        }
        alrz((boost.gx*)((byte*)self + 32), (boost.gx*)((byte*)other + 32));
        std.hv* sourceSecondText = (std.hv*)((byte*)other + 64);
        std.hv* targetSecondText = (std.hv*)((byte*)self + 64);
        if (targetSecondText != sourceSecondText)
        {
            ajmn(targetSecondText);
            ajmq(targetSecondText, sourceSecondText);
        }
        return self;
    }

    internal static unsafe std.hv* asuv(Mivetix.Method* self)
    {
        return (std.hv*)((byte*)self + 40);
    }

    internal static unsafe Mivetix.ToolMethodType.Type asuw(Mivetix.Method* self)
    {
        return (Mivetix.ToolMethodType.Type)(*(int*)((byte*)self + 64));
    }

    internal static unsafe Mivetix.ValueType.Type asux(Mivetix.Method* self)
    {
        return (Mivetix.ValueType.Type)(*(int*)((byte*)self + 68));
    }

    internal static unsafe int asuy(Mivetix.Method* self)
    {
        return *(int*)((byte*)self + 108);
    }

    internal static unsafe std.aom* asuz(Mivetix.Method* self)
    {
        return (std.aom*)((byte*)self + 72);
    }

    internal static unsafe std.hv* asva(Mivetix.Method* self)
    {
        return (std.hv*)((byte*)self + 84);
    }

    internal static unsafe std.hv* asvb(Mivetix.Method* self)
    {
        return (std.hv*)((byte*)self + 112);
    }

    internal static unsafe boost.bag* asvc(boost.bag* self, boost.bag* rhs)
    {
        asve((boost.optional_detail.baj*)self, (boost.optional_detail.baj*)rhs);
        return self;
    }

    internal static unsafe boost.bag* bsrq(boost.bag* self, boost.bag* rhs)
    {
        bsrs((boost.optional_detail.baj*)self, (boost.optional_detail.baj*)rhs);
        return self;
    }

    internal static unsafe boost.bag* anwl(boost.bag* self)
    {
        *(sbyte*)self = 0;
        return self;
    }

    /// <summary>
    /// Indexes the argument vector by reading its first word as the start pointer and stepping 88
    /// bytes per ToolMethodArgument, so _Pos 2 gives start + 176. No size is read here, so _Pos
    /// must be below the element count.
    /// </summary>
    internal static unsafe Mivetix.ToolMethodArgument* asvd(std.aom* self, uint _Pos)
    {
        return (Mivetix.ToolMethodArgument*)(*(byte**)self + _Pos * 88U);
    }

    /// <summary>
    /// Optional assignment covering four cases. When both sides are engaged, the node kind and
    /// variant are assigned with asvj. When only self is engaged, anxc is called on self. When only
    /// rhs is engaged, the node is copy-constructed with bspg and the flag is then set to 1. When
    /// neither is engaged, nothing happens.
    /// </summary>
    internal static unsafe void asve(boost.optional_detail.baj* self, boost.optional_detail.baj* rhs)
    {
        Mivetix.AST.ExpressionNode* target = (Mivetix.AST.ExpressionNode*)((byte*)self + 8);
        byte hasValue = *(byte*)self;
        byte rhsHasValue = *(byte*)rhs;
        if (hasValue != 0)
        {
            if (rhsHasValue != 0)
            {
                Mivetix.AST.ExpressionNode* source = (Mivetix.AST.ExpressionNode*)((byte*)rhs + 8);
                *(int*)target = *(int*)source;
                asvj((boost.gz*)((byte*)target + 8), (boost.gz*)((byte*)source + 8));
                return;
            }
            anxc(self);
            return;
        }
        if (rhsHasValue != 0)
        {
            Mivetix.AST.ExpressionNode* source = (Mivetix.AST.ExpressionNode*)((byte*)rhs + 8);
            *(int*)target = *(int*)source;
            bspg((boost.gz*)((byte*)target + 8), (boost.gz*)((byte*)source + 8));
            *(sbyte*)self = 1;
        }
    }

    /// <summary>
    /// Copy construction: the engaged flag is cleared first, so an empty rhs yields an empty
    /// optional whatever bytes self held before. When rhs is engaged, the node is built with bspg
    /// and only then is the flag set.
    /// </summary>
    internal static unsafe boost.optional_detail.baj* bsrs(boost.optional_detail.baj* self, boost.optional_detail.baj* rhs)
    {
        *(sbyte*)self = 0;
        byte rhsHasValue = *(byte*)rhs;
        if (rhsHasValue != 0)
        {
            Mivetix.AST.ExpressionNode* source = (Mivetix.AST.ExpressionNode*)((byte*)rhs + 8);
            Mivetix.AST.ExpressionNode* target = (Mivetix.AST.ExpressionNode*)((byte*)self + 8);
            *(int*)target = *(int*)source;
            bspg((boost.gz*)((byte*)target + 8), (boost.gz*)((byte*)source + 8));
            *(sbyte*)self = 1;
        }
        return self;
    }

    internal static unsafe boost.optional_detail.baj* anwt(boost.optional_detail.baj* self)
    {
        *(sbyte*)self = 0;
        return self;
    }

    /// <summary>
    /// Returns the node address at offset 8 without checking the engaged flag, so callers must know
    /// the optional holds a value.
    /// </summary>
    internal static unsafe Mivetix.AST.ExpressionNode* bsrv(boost.optional_detail.baj* self)
    {
        return (Mivetix.AST.ExpressionNode*)((byte*)self + 8);
    }

    /// <summary>
    /// Assigns into an optional that is already engaged, using asvj, and leaves the flag alone.
    /// Calling it on an empty optional would assign over an unbuilt node.
    /// </summary>
    internal static unsafe void asvf(boost.optional_detail.baj* self, Mivetix.AST.ExpressionNode* val, boost.mpl.gy unusedTag)
    {
        Mivetix.AST.ExpressionNode* target = (Mivetix.AST.ExpressionNode*)((byte*)self + 8);
        *(int*)target = *(int*)val;
        asvj((boost.gz*)((byte*)target + 8), (boost.gz*)((byte*)val + 8));
    }

    /// <summary>
    /// Constructs into an empty optional with bspg and then marks it engaged; it is the counterpart
    /// of asvf.
    /// </summary>
    internal static unsafe void bsrw(boost.optional_detail.baj* self, Mivetix.AST.ExpressionNode* val)
    {
        Mivetix.AST.ExpressionNode* target = (Mivetix.AST.ExpressionNode*)((byte*)self + 8);
        *(int*)target = *(int*)val;
        bspg((boost.gz*)((byte*)target + 8), (boost.gz*)((byte*)val + 8));
        *(sbyte*)self = 1;
    }

    /// <summary>
    /// Node copy assignment: the int kind at offset 0 is copied and the variant at offset 8 is
    /// assigned with asvj. bsoy does the same but constructs the variant with bspg.
    /// </summary>
    internal static unsafe Mivetix.AST.ExpressionNode* asvg(Mivetix.AST.ExpressionNode* self, Mivetix.AST.ExpressionNode* other)
    {
        *(int*)self = *(int*)other;
        asvj((boost.gz*)((byte*)self + 8), (boost.gz*)((byte*)other + 8));
        return self;
    }

    internal static unsafe Mivetix.AST.ExpressionNode* bsoy(Mivetix.AST.ExpressionNode* self, Mivetix.AST.ExpressionNode* other)
    {
        *(int*)self = *(int*)other;
        bspg((boost.gz*)((byte*)self + 8), (boost.gz*)((byte*)other + 8));
        return self;
    }

    internal static unsafe Mivetix.AST.ExpressionNode* bsrz(boost.optional_detail.baj* self, Mivetix.AST.ExpressionNode* p, boost.mpl.gy unusedTag)
    {
        return p;
    }

    internal static unsafe Mivetix.AST.ExpressionNode* asvh(Mivetix.AST.ExpressionNode* r)
    {
        return r;
    }

    /// <summary>
    /// Variant assignment that forwards to asvj and returns self so calls can be chained.
    /// </summary>
    internal static unsafe boost.gz* asvi(boost.gz* self, boost.gz* rhs)
    {
        asvj(self, rhs);
        return self;
    }

    /// <summary>
    /// Fills a visitor with the destination variant in its first word and the source's which value
    /// at offset 4.
    /// </summary>
    internal static unsafe boost.gz.move_assigner* asvk(boost.gz.move_assigner* self, boost.gz* lhs, int rhs_which)
    {
        *(boost.gz**)self = lhs;
        *(int*)((byte*)self + 4) = rhs_which;
        return self;
    }

    internal static unsafe boost.gz.assigner* asvl(boost.gz.assigner* self, boost.gz* lhs, int rhs_which)
    {
        *(boost.gz**)self = lhs;
        *(int*)((byte*)self + 4) = rhs_which;
        return self;
    }

    /// <summary>
    /// Negation of akha: true when the string differs from the null-terminated text.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool asvo(std.hv* _Left, sbyte* _Right)
    {
        return !akha(_Left, _Right);
    }

    /// <summary>
    /// Puts expr into the optional through aswg, passing expr both as the value and as the tag
    /// argument.
    /// </summary>
    internal static unsafe boost.bag* asvp(boost.bag* self, Mivetix.AST.ExpressionNode* expr)
    {
        aswg((boost.optional_detail.baj*)self, expr, expr);
        return self;
    }

    internal static unsafe boost.bag* asvq(boost.bag* t)
    {
        return t;
    }

    internal static unsafe Mivetix.AST.ExpressionNode* asvr(Mivetix.AST.ExpressionNode* t)
    {
        return t;
    }

    internal static unsafe boost.gz* asvs(boost.gz* t)
    {
        return t;
    }

    /// <summary>
    /// Decodes which as aspf does, but this variant's storage starts 8 bytes after the which field,
    /// and the result goes to aswx.
    /// </summary>
    internal static unsafe void asvt(boost.gz* self, boost.detail.variant.move_into* visitor)
    {
        int internalWhich = *(int*)self;
        int logicalWhich = (internalWhich < 0) ? (-1 - internalWhich) : internalWhich;
        boost.gz.has_fallback_type_ fallbackTag = default(boost.gz.has_fallback_type_);
        boost.mpl.gy dispatchTag = default(boost.mpl.gy);
        aswx(internalWhich, logicalWhich, visitor, (byte*)self + 8, dispatchTag, fallbackTag, null, null);
    }

    /// <summary>
    /// Same decoding as asvt; the result goes to aswy with a move_storage visitor.
    /// </summary>
    internal static unsafe void asvu(boost.gz* self, boost.detail.variant.move_storage* visitor)
    {
        int internalWhich = *(int*)self;
        int logicalWhich = (internalWhich < 0) ? (-1 - internalWhich) : internalWhich;
        boost.gz.has_fallback_type_ fallbackTag = default(boost.gz.has_fallback_type_);
        boost.mpl.gy dispatchTag = default(boost.mpl.gy);
        aswy(internalWhich, logicalWhich, visitor, (byte*)self + 8, dispatchTag, fallbackTag, null, null);
    }

    /// <summary>
    /// Same decoding as asvt; the result goes to aswz with a move_assigner visitor.
    /// </summary>
    internal static unsafe void asvv(boost.gz* self, boost.gz.move_assigner* visitor)
    {
        int internalWhich = *(int*)self;
        int logicalWhich = (internalWhich < 0) ? (-1 - internalWhich) : internalWhich;
        boost.gz.has_fallback_type_ fallbackTag = default(boost.gz.has_fallback_type_);
        boost.mpl.gy dispatchTag = default(boost.mpl.gy);
        aswz(internalWhich, logicalWhich, visitor, (byte*)self + 8, dispatchTag, fallbackTag, null, null);
    }

    /// <summary>
    /// Takes ownership out of the holder: it returns the stored pointer and nulls the slot, so the
    /// holder no longer refers to the facet.
    /// </summary>
    internal static unsafe std._Facet_base* asvw(std.me* self)
    {
        std._Facet_base* released = *(std._Facet_base**)self;
        *(std._Facet_base**)self = null;
        return released;
    }

    internal static unsafe std.mi* asvz(std.mh* self)
    {
        return (std.mi*)self;
    }

    /// <summary>
    /// Stores _Ptr into the holder's single word.
    /// </summary>
    internal static unsafe std.me* aswb(std.me* self, std._Facet_base* _Ptr)
    {
        *(std._Facet_base**)self = _Ptr;
        return self;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool akgn(std.hv* _Left, sbyte* _Right)
    {
        return akha(_Left, _Right);
    }

    internal static void aswd()
    {
    }

    internal static unsafe Mivetix.AST.ExpressionNode* aswe(Mivetix.AST.ExpressionNode* t)
    {
        return t;
    }

    internal static unsafe Mivetix.AST.ExpressionNode* aswf(Mivetix.AST.ExpressionNode* v)
    {
        return v;
    }

    /// <summary>
    /// Emplacement into the optional. An engaged optional has its node kind copied and its variant
    /// handled by bsuu. An empty one has the node built with ajlg and is marked engaged only after
    /// that.
    /// </summary>
    internal static unsafe void aswg(boost.optional_detail.baj* self, Mivetix.AST.ExpressionNode* expr, Mivetix.AST.ExpressionNode* tag)
    {
        byte hasValue = *(byte*)self;
        if (hasValue != 0)
        {
            Mivetix.AST.ExpressionNode* target = (Mivetix.AST.ExpressionNode*)((byte*)self + 8);
            *(int*)target = *(int*)expr;
            bsuu((boost.gz*)((byte*)target + 8), (boost.gz*)((byte*)expr + 8));
            return;
        }
        {
            Mivetix.AST.ExpressionNode* target = (Mivetix.AST.ExpressionNode*)((byte*)self + 8);
            *(int*)target = *(int*)expr;
            ajlg((boost.gz*)((byte*)target + 8), (boost.gz*)((byte*)expr + 8));
            *(sbyte*)self = 1;
        }
    }

    /// <summary>
    /// Takes which values that are already decoded and storage that is already located, adding only
    /// the tag arguments before calling aswx.
    /// </summary>
    internal static unsafe void aswh(int internal_which, int logical_which, boost.detail.variant.move_into* visitor, void* storage)
    {
        boost.gz.has_fallback_type_ fallbackTag = default(boost.gz.has_fallback_type_);
        boost.mpl.gy dispatchTag = default(boost.mpl.gy);
        aswx(internal_which, logical_which, visitor, storage, dispatchTag, fallbackTag, null, null);
    }

    internal static unsafe void aswi(int internal_which, int logical_which, boost.detail.variant.move_storage* visitor, void* storage)
    {
        boost.gz.has_fallback_type_ fallbackTag = default(boost.gz.has_fallback_type_);
        boost.mpl.gy dispatchTag = default(boost.mpl.gy);
        aswy(internal_which, logical_which, visitor, storage, dispatchTag, fallbackTag, null, null);
    }

    internal static unsafe void aswj(int internal_which, int logical_which, boost.gz.move_assigner* visitor, void* storage)
    {
        boost.gz.has_fallback_type_ fallbackTag = default(boost.gz.has_fallback_type_);
        boost.mpl.gy dispatchTag = default(boost.mpl.gy);
        aswz(internal_which, logical_which, visitor, storage, dispatchTag, fallbackTag, null, null);
    }

    /// <summary>
    /// Exchange: returns the old pointer and stores the value read from *_New_val.
    /// </summary>
    internal static unsafe std._Facet_base* aswk(std._Facet_base** _Val, void** _New_val)
    {
        std._Facet_base* previous = *_Val;
        *_Val = (std._Facet_base*)(*_New_val);
        return previous;
    }

    /// <summary>
    /// Reads the ExpressionNode pointer held in the first word; aswm writes that same word.
    /// </summary>
    internal static unsafe Mivetix.AST.ExpressionNode* aswl(boost.detail.cce* self)
    {
        return *(Mivetix.AST.ExpressionNode**)self;
    }

    internal static unsafe boost.detail.cce* aswm(boost.detail.cce* self, Mivetix.AST.ExpressionNode* v)
    {
        *(Mivetix.AST.ExpressionNode**)self = v;
        return self;
    }

    internal static unsafe Mivetix.AST.ExpressionNode* aswn(Mivetix.AST.ExpressionNode* v, int unused)
    {
        return v;
    }

    /// <summary>
    /// Measures _Ptr up to its first zero byte, so embedded zeros end it early. The stored text is
    /// read inline at self when the capacity at offset 20 is below 16, and through the pointer at
    /// offset 0 otherwise. The size at offset 16 must equal the measured length before any bytes
    /// are compared: a stored "abcd" of size 4 against "abc" returns false without a byte check.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool akha(std.hv* self, sbyte* _Ptr)
    {
        sbyte* end = _Ptr;
        while (*end != 0)
        {
            end++;
        }
        int length = (int)(end - _Ptr);
        sbyte* data = (16U <= *(uint*)((byte*)self + 20)) ? *(sbyte**)self : (sbyte*)self;
        uint size = *(uint*)((byte*)self + 16);
        if ((int)size != length)
        {
            return false;
        }
        for (uint index = 0U; index < size; index++)
        {
            if ((byte)data[index] != (byte)_Ptr[index])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Builds the holder from the pointer that b refers to.
    /// </summary>
    internal static unsafe std.mh* aswo(std.mh* self, std._Zero_then_variadic_args_t unusedTag, std._Facet_base** b)
    {
        *(std._Facet_base**)self = *b;
        return self;
    }

    /// <summary>
    /// Begin position: the first character of the string, chosen by the same capacity-below-16 rule
    /// as in akha.
    /// </summary>
    internal static unsafe std.gc* aswp(std.gc* self, std.hv* r)
    {
        sbyte* data = (16U <= *(uint*)((byte*)r + 20)) ? *(sbyte**)r : (sbyte*)r;
        *(sbyte**)self = data;
        return self;
    }

    /// <summary>
    /// End position: the data pointer plus the size at offset 16, so size 5 gives data + 5, one
    /// past the last character.
    /// </summary>
    internal static unsafe std.gc* aswq(std.gc* self, std.hv* r)
    {
        sbyte* data = (16U <= *(uint*)((byte*)r + 20)) ? *(sbyte**)r : (sbyte*)r;
        *(sbyte**)self = data + *(uint*)((byte*)r + 16);
        return self;
    }

    internal static unsafe sbyte* aswu(std.gc* _It)
    {
        return *(sbyte**)_It;
    }

    /// <summary>
    /// Assignment into an engaged optional through bsuu; the flag is not changed.
    /// </summary>
    internal static unsafe void aswv(boost.optional_detail.baj* self, Mivetix.AST.ExpressionNode* expr, void* unusedTag)
    {
        Mivetix.AST.ExpressionNode* target = (Mivetix.AST.ExpressionNode*)((byte*)self + 8);
        *(int*)target = *(int*)expr;
        bsuu((boost.gz*)((byte*)target + 8), (boost.gz*)((byte*)expr + 8));
    }

    /// <summary>
    /// Construction into an empty optional through ajlg, after which the flag is set to 1.
    /// </summary>
    internal static unsafe void asww(boost.optional_detail.baj* self, Mivetix.AST.ExpressionNode* expr, void* unusedTag)
    {
        Mivetix.AST.ExpressionNode* target = (Mivetix.AST.ExpressionNode*)((byte*)self + 8);
        *(int*)target = *(int*)expr;
        ajlg((boost.gz*)((byte*)target + 8), (boost.gz*)((byte*)expr + 8));
        *(sbyte*)self = 1;
    }

    /// <summary>
    /// Dispatch for move_into. Logical indices 0 to 5 select gx, hv, nj, nk, nl and nm, and the
    /// visitor's first word is passed as the destination. Any other index calls ajjn repeatedly: 21
    /// - logical_which times for 6 to 19, so 6 gives 15 calls and 19 gives 2, and once for anything
    /// else.
    /// </summary>
    internal static unsafe void aswx(int internal_which, int logical_which, boost.detail.variant.move_into* visitor, void* storage, boost.mpl.gy unusedTag, boost.gz.has_fallback_type_ no_backup_flag, boost.mpl.mr* unusedStep, boost.detail.variant.mt* unusedType)
    {
        switch (logical_which)
        {
            case 0:
            {
                bslo(*(void**)visitor, (boost.gx*)storage);
                break;
            }
            case 1:
            {
                bslp(*(void**)visitor, (std.hv*)storage);
                break;
            }
            case 2:
            {
                bsra(*(void**)visitor, (boost.nj*)storage);
                break;
            }
            case 3:
            {
                bsrb(*(void**)visitor, (boost.nk*)storage);
                break;
            }
            case 4:
            {
                bsrc(*(void**)visitor, (boost.nl*)storage);
                break;
            }
            case 5:
            {
                bsrd(*(void**)visitor, (boost.nm*)storage);
                break;
            }
            default:
            {
                int failureCount = (logical_which >= 6 && logical_which <= 19) ? 21 - logical_which : 1;
                for (int i = 0; i < failureCount; i++)
                {
                    ajjn();
                }
                break;
            }
        }
    }

    /// <summary>
    /// Dispatch for move_storage, where the visitor's first word points to the source. Case 0 uses
    /// alrz. Case 1 copies the string unless both addresses are the same. Cases 2 to 5 swap the
    /// single pointer held by source and storage, so the source is left with what storage held
    /// rather than with null. The default branch repeats ajjn as aswx does.
    /// </summary>
    internal static unsafe void aswy(int internal_which, int logical_which, boost.detail.variant.move_storage* visitor, void* storage, boost.mpl.gy unusedTag, boost.gz.has_fallback_type_ no_backup_flag, boost.mpl.mr* unusedStep, boost.detail.variant.mt* unusedType)
    {
        switch (logical_which)
        {
            case 0:
            {
                alrz((boost.gx*)storage, *(boost.gx**)visitor);
                break;
            }
            case 1:
            {
                std.hv* source = *(std.hv**)visitor;
                std.hv* target = (std.hv*)storage;
                if (target != source)
                {
                    ajmn((std.hv*)storage);
                    ajmq((std.hv*)storage, source);
                }
                break;
            }
            case 2:
            {
                boost.nj* source = *(boost.nj**)visitor;
                Mivetix.AST.CallExpressionContent* content = *(Mivetix.AST.CallExpressionContent**)source;
                *(Mivetix.AST.CallExpressionContent**)source = *(Mivetix.AST.CallExpressionContent**)storage;
                *(Mivetix.AST.CallExpressionContent**)storage = content;
                break;
            }
            case 3:
            {
                boost.nk* source = *(boost.nk**)visitor;
                Mivetix.AST.ToolCallExpressionContent* content = *(Mivetix.AST.ToolCallExpressionContent**)source;
                *(Mivetix.AST.ToolCallExpressionContent**)source = *(Mivetix.AST.ToolCallExpressionContent**)storage;
                *(Mivetix.AST.ToolCallExpressionContent**)storage = content;
                break;
            }
            case 4:
            {
                boost.nl* source = *(boost.nl**)visitor;
                Mivetix.AST.ExpressionNode* content = *(Mivetix.AST.ExpressionNode**)source;
                *(Mivetix.AST.ExpressionNode**)source = *(Mivetix.AST.ExpressionNode**)storage;
                *(Mivetix.AST.ExpressionNode**)storage = content;
                break;
            }
            case 5:
            {
                boost.nm* source = *(boost.nm**)visitor;
                Mivetix.AST.BinaryOpExpression* content = *(Mivetix.AST.BinaryOpExpression**)source;
                *(Mivetix.AST.BinaryOpExpression**)source = *(Mivetix.AST.BinaryOpExpression**)storage;
                *(Mivetix.AST.BinaryOpExpression**)storage = content;
                break;
            }
            default:
            {
                int failureCount = (logical_which >= 6 && logical_which <= 19) ? 21 - logical_which : 1;
                for (int i = 0; i < failureCount; i++)
                {
                    ajjn();
                }
                break;
            }
        }
    }

    /// <summary>
    /// Dispatch for move_assigner: indices 0 to 5 pass the typed storage to aszl through aszq with
    /// a trailing 1. The default branch matches aswx.
    /// </summary>
    internal static unsafe void aswz(int internal_which, int logical_which, boost.gz.move_assigner* visitor, void* storage, boost.mpl.gy unusedTag, boost.gz.has_fallback_type_ no_backup_flag, boost.mpl.mr* unusedStep, boost.detail.variant.mt* unusedType)
    {
        switch (logical_which)
        {
            case 0:
            {
                aszl(visitor, (boost.gx*)storage, 1);
                break;
            }
            case 1:
            {
                aszm(visitor, (std.hv*)storage, 1);
                break;
            }
            case 2:
            {
                aszn(visitor, (boost.nj*)storage, 1);
                break;
            }
            case 3:
            {
                aszo(visitor, (boost.nk*)storage, 1);
                break;
            }
            case 4:
            {
                aszp(visitor, (boost.nl*)storage, 1);
                break;
            }
            case 5:
            {
                aszq(visitor, (boost.nm*)storage, 1);
                break;
            }
            default:
            {
                int failureCount = (logical_which >= 6 && logical_which <= 19) ? 21 - logical_which : 1;
                for (int i = 0; i < failureCount; i++)
                {
                    ajjn();
                }
                break;
            }
        }
    }

    /// <summary>
    /// Reads the character pointer held by the position object, as aswu does.
    /// </summary>
    internal static unsafe sbyte* asxa(std.gc* self)
    {
        return *(sbyte**)self;
    }
}
