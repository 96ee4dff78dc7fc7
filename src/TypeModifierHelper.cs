/*
 * Breaks a reflected type into its array, by-ref and pointer layers and rebuilds types from such
 * layers. GetTypeModifiers and ParseTypeModifiers push the outermost layer first, so the innermost
 * sits on top of the returned ArrayStack, and ApplyTypeModifiers pops in that order to wrap a base
 * type from the inside out.
 */
using System;

internal static class TypeModifierHelper
{
    public static System.Type GetBaseType(System.Type inType)
    {
        // Strips layers recursively: int[]& becomes int[], then int.
        if (inType.IsByRef || inType.IsArray || inType.IsPointer)
        {
            return GetBaseType(inType.GetElementType());
        }
        return inType;
    }
    public static ArrayStack<Modifier> GetTypeModifiers(System.Type inType)
    {
        ArrayStack<Modifier> modifiers = new ArrayStack<Modifier>();
        System.Type currentType = inType;
        while (true)
        {
            if (currentType.IsArray)
            {
                // Keeps the rank so ApplyTypeModifiers can rebuild multidimensional arrays.
                modifiers.Push(new Modifier { Mod = ModifierCode.Array, ArrayRank = currentType.GetArrayRank() });
            }
            else if (currentType.IsByRef)
            {
                modifiers.Push(new Modifier { Mod = ModifierCode.ByRef });
            }
            else if (currentType.IsPointer)
            {
                modifiers.Push(new Modifier { Mod = ModifierCode.Pointer });
            }
            else
            {
                break;
            }
            // Example for int*[]&: ByRef, Array and Pointer are pushed in that order, leaving
            // Pointer on top.
            currentType = currentType.GetElementType();
        }
        return modifiers;
    }
    public static ArrayStack<Modifier> ParseTypeModifiers(string inTypeName)
    {
        string currentTypeName = inTypeName;
        ArrayStack<Modifier> modifiers = new ArrayStack<Modifier>();
        bool keepGoing = true;
        while (keepGoing)
        {
            // Only trailing & and * are read, not array brackets; "Int32*&" pushes ByRef, then
            // Pointer. The stripped name is not returned.
            if (currentTypeName.EndsWith("&", StringComparison.Ordinal))
            {
                modifiers.Push(new Modifier { Mod = ModifierCode.ByRef });
                currentTypeName = currentTypeName.Substring(0, currentTypeName.Length - 1);
            }
            else if (currentTypeName.EndsWith("*", StringComparison.Ordinal))
            {
                modifiers.Push(new Modifier { Mod = ModifierCode.Pointer });
                currentTypeName = currentTypeName.Substring(0, currentTypeName.Length - 1);
            }
            else
            {
                keepGoing = false;
            }
        }
        return modifiers;
    }
    public static System.Type ApplyTypeModifiers(System.Type inType, ArrayStack<Modifier> inModifiers)
    {
        System.Type modifiedType = inType;
        // Pops until the stack is empty, so the caller's stack is consumed. Example: the stack
        // from int*[]& applied to int builds int*, then int*[], then int*[]&.
        while (inModifiers.Count > 0)
        {
            Modifier mod = inModifiers.Pop();
            switch (mod.Mod)
            {
                case ModifierCode.Array:
                    // MakeArrayType() gives the ordinary vector type int[], whereas
                    // MakeArrayType(1) would give a rank-1 multidimensional array.
                    if (mod.ArrayRank == 1)
                    {
                        modifiedType = modifiedType.MakeArrayType();
                    }
                    else
                    {
                        modifiedType = modifiedType.MakeArrayType(mod.ArrayRank);
                    }
                    break;

                case ModifierCode.ByRef:
                    modifiedType = modifiedType.MakeByRefType();
                    break;

                case ModifierCode.Pointer:
                    modifiedType = modifiedType.MakePointerType();
                    break;
            }
        }
        return modifiedType;
    }
}
