/*
 * Tests the helper utilities: argument binding in Callback, attribute-based reflection lookups,
 * reference scanning over fields, arrays, lists and nested classes, object creation without a
 * public constructor, Transform traversal, and color palette lookup. The types declared at the top
 * exist only as fixtures for these reflection tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELTEZA.UnityUtils;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Top-level, as the reference look-ups skip nested types.
    class Target { }
    /// <summary>
    /// The int array comes before the Target field, so the scan must still reach a field after an
    /// array.
    /// </summary>
    class ArrayBeforeField : MonoBehaviour { public int[] numbers; public Target single; }
    class ArrayOfTarget : MonoBehaviour { public Target[] items; }
    class ListOfTarget : MonoBehaviour { public List<Target> items; }
    /// <summary>
    /// Refers to itself through next, so the scan must end on a cycle while still reaching target.
    /// </summary>
    class Cycle { public Cycle next; public Target target; }
    class CycleHolder : MonoBehaviour { public Cycle cycle; }
    struct Plain { public int value; }
    /// <summary>
    /// The only constructor is private, so creation cannot use a public one.
    /// </summary>
    class OnlyPrivate { OnlyPrivate(int value) { } }

    public class UtilsTests
    {
        class MarkAttribute : Attribute { }

        /// <summary>
        /// Hidden is private and marked, while Plain is public and unmarked, so lookups must
        /// include private members and filter by the attribute.
        /// </summary>
        [Mark] class Marked { [Mark] public int field; [Mark] void Hidden() { } public void Plain() { } }

        public UtilsTests() { EngineLoop.Reset(); }

        [Fact]
        public void CallbackBindsLeadingArguments()
        {
            var calls = new List<string>();
            // Binds "a" as the leading argument, leaving an Action<int>, so calling it with 3 adds
            // "a3".
            Action<int> bound = Callback<string>.Create<int>((who, n) => calls.Add(who + n), "a");
            bound(3);
            // Binds 1 and 2, so add(3) gives 1 + 2 + 3 = 6.
            Func<int, int> add = Callback<int, int>.Create<int, int>((x, y, z) => x + y + z, 1, 2);
            Assert.Equal(new[] { "a3" }, calls);
            Assert.Equal(6, add(3));
        }

        [Fact]
        public void ReflectionFindsMembersAndTypesByAttribute()
        {
            Assert.Equal(new[] { "Hidden" }, typeof(Marked).GetMethodsWithAttribute<MarkAttribute>().Select(m => m.Name));
            Assert.Equal(new[] { "field" }, typeof(Marked).GetFieldsWithAttribute<MarkAttribute>().Select(f => f.Name));
            Assert.Contains(typeof(Marked), typeof(UtilsTests).Assembly.GetTypesWithAttribute<MarkAttribute>());
            // This lookup filters by member kind: "Plain" is found as a method but not as a field.
            Assert.NotNull(typeof(Marked).GetMember("Plain", System.Reflection.MemberTypes.Method));
            Assert.Null(typeof(Marked).GetMember("Plain", System.Reflection.MemberTypes.Field));
        }

        [Fact]
        public void ReferenceLookupsScanEveryFieldAndArrays()
        {
            var nested = new HashSet<Type>();
            var behaviours = new HashSet<Type>();
            // Fills behaviours with MonoBehaviours that reach Target, and nested with
            // non-behaviour classes such as Cycle that lead to it.
            ReflectionHelper.BuildReferenceLookups(typeof(Target), nested, behaviours);
            Assert.Contains(typeof(ArrayBeforeField), behaviours);
            Assert.Contains(typeof(ArrayOfTarget), behaviours);
            Assert.Contains(typeof(ListOfTarget), behaviours);
            Assert.Contains(typeof(Cycle), nested);
            Assert.Contains(typeof(CycleHolder), behaviours);
        }

        [Fact]
        public void CreateObjectFromTypeWithoutAPublicConstructor()
        {
            // A struct yields its default value, and a class with only a private constructor still
            // gets an instance.
            Assert.Equal(new Plain(), typeof(Plain).CreateObjectFromType());
            Assert.IsType<OnlyPrivate>(typeof(OnlyPrivate).CreateObjectFromType());
        }

        [Fact]
        public void TransformTraversalAndScenePath()
        {
            var root = new GameObject("Root").transform;
            var arm = new GameObject("Arm").transform; arm.SetParent(root);
            var hand = new GameObject("Hand").transform; hand.SetParent(arm);
            var leg = new GameObject("Leg").transform; leg.SetParent(root);
            hand.gameObject.AddComponent<BoxCollider>();

            // Depth-first order: hand comes before its uncle leg.
            Assert.Equal(new[] { arm, hand, leg }, root.GetAllChildren());
            Assert.Equal(new[] { arm, leg }, root.GetAllDirectChildren());
            Assert.Single(arm.GetComponentsInDirectChildren<BoxCollider>());
            // Hand sits two levels below root, going through arm.
            Assert.Equal(2, hand.ChildDepth());
            Assert.Equal("Root/Arm/Hand", hand.GetPathInScene());
            Assert.True(hand.HasAncestor(root));
            Assert.False(leg.HasAncestor(arm));
        }

        [Fact]
        public void PaletteLooksUpFamiliesInEnumOrder()
        {
            var colors = ColorPalettes.GetColors<ColorPalettes.MaterialColorPalette>();
            // One color list per MaterialColorType value, in enum order.
            Assert.Equal(Enum.GetValues(typeof(ColorPalettes.MaterialColorPalette.MaterialColorType)).Length, colors.Count);
            Assert.Equal(ColorPalettes.MaterialColorPalette.red1, colors[0][0]);
            Assert.Equal(new Color(1f, 0xEB / 255f, 0xEE / 255f, 1f), colors[0][0]);
            // A type that is not a palette yields null.
            Assert.Null(ColorPalettes.GetColors(typeof(string)));
        }
    }
}
