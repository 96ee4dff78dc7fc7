/*
 * Tests ArrayStack<T> through its public members: last-in-first-out order, exceptions on an empty
 * stack, building from an enumeration, searching for null, top-first copies, enumerators failing
 * after a change, and when TrimExcess shrinks storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class ArrayStackTests
{
    [Fact]
    public void PopsInReverseOrderOfPush()
    {
        ArrayStack<int> stack = new ArrayStack<int>();
        for (int i = 1; i <= 5; i++)
        {
            stack.Push(i);
        }
        Assert.Equal(5, stack.Peek());
        // Five pops return the pushed values from the top down.
        Assert.Equal(new[] { 5, 4, 3, 2, 1 }, Enumerable.Range(0, 5).Select(i => stack.Pop()));
        Assert.Empty(stack);
        // Once empty, both Peek and Pop throw InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => stack.Peek());
        Assert.Throws<InvalidOperationException>(() => stack.Pop());
    }

    [Fact]
    public void AnEnumerationThatIsNoCollectionIsPushedInOrder()
    {
        // 1, 2 and 3 are pushed in order, so 3 ends on top and the copy starts there.
        Assert.Equal(new[] { 3, 2, 1 }, new ArrayStack<int>(Enumerable.Range(1, 3)).ToArray());
    }

    [Fact]
    public void ContainsFindsNullOnlyInANullSlot()
    {
        ArrayStack<string> stack = new ArrayStack<string>(new[] { "a", "b" });
        Assert.True(stack.Contains("a"));
        // Stored strings do not match null; only an actual null slot does.
        Assert.False(stack.Contains(null));
        stack.Push(null);
        Assert.True(stack.Contains(null));
        Assert.False(stack.Contains("c"));
    }

    [Fact]
    public void CopiesStartWithTheTop()
    {
        ArrayStack<int> stack = new ArrayStack<int>(new[] { 1, 2, 3 });
        Assert.Equal(new[] { 3, 2, 1 }, stack.ToArray());
        Assert.Equal(new[] { 3, 2, 1 }, stack.ToList());
        int[] target = new int[5];
        stack.CopyItemsTo(target, 1);
        // Three items start at index 1, filling indexes 1 to 3 and leaving 0 and 4 at zero.
        Assert.Equal(new[] { 0, 3, 2, 1, 0 }, target);
        // Three items from index 1 need four slots, so a three-slot array is too short.
        Assert.Throws<ArgumentException>(() => stack.CopyItemsTo(new int[3], 1));
        // Index 6 lies past the end of the five-slot array.
        Assert.Throws<ArgumentOutOfRangeException>(() => stack.CopyItemsTo(target, 6));
    }

    [Fact]
    public void EnumerationFailsAfterAChange()
    {
        ArrayStack<int> stack = new ArrayStack<int>(new[] { 1, 2 });
        IEnumerator<int> enumerator = ((IEnumerable<int>)stack).GetEnumerator();
        Assert.True(enumerator.MoveNext());
        stack.Push(3);
        // The push after the first MoveNext invalidates the enumerator.
        Assert.Throws<InvalidOperationException>(() => enumerator.MoveNext());
    }

    [Fact]
    public void TrimExcessShrinksOnlyUnderNinetyPercent()
    {
        // Five pushes leave eight slots: the trim shrinks them, which ends running enumerations.
        ArrayStack<int> stack = new ArrayStack<int>();
        for (int i = 0; i < 5; i++)
        {
            stack.Push(i);
        }
        IEnumerator<int> enumerator = ((IEnumerable<int>)stack).GetEnumerator();
        // Five used of eight slots is 62.5 percent, under ninety, so the storage shrinks.
        stack.TrimExcess();
        Assert.Throws<InvalidOperationException>(() => enumerator.MoveNext());

        // Now full, so a second trim changes nothing.
        enumerator = ((IEnumerable<int>)stack).GetEnumerator();
        // Five used of five is 100 percent, so nothing changes and the enumerator stays valid.
        stack.TrimExcess();
        Assert.True(enumerator.MoveNext());
        // Neither trim changes the order or the contents.
        Assert.Equal(new[] { 4, 3, 2, 1, 0 }, stack.ToArray());
    }
}
