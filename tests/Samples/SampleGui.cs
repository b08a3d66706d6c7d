/*
 * Sample types for the descriptions: enums, interfaces, a struct, static and abstract classes,
 * overloads, indexers, an event and a browsable component. Twin duplicates a type that SamplePlain
 * also defines.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Sample.Shapes
{
    /// <summary>
    /// Dark and Deep share the value 5, and the tests expect only Light and Dark to be listed.
    /// </summary>
    public enum Shade { Light, Dark = 5, Deep = 5 }

    public interface INamed { string Name { get; } }

    public interface ILabel : INamed { string Label(); }

    public struct Point { public int X; public Point(int x) { X = x; } }

    public static class Tools { public static int Twice(int x) { return 2 * x; } }

    public abstract class Shape { public abstract double Area(); }

    public class Outer
    {
        public class Inner { }
        public const int Size = 3;
        public Outer() { }
        public Outer(int size) { }
        public string Title { get; set; }
        /// <summary>
        /// Two indexers, both named Item, give two signatures that differ only in their parameter
        /// type.
        /// </summary>
        public int this[int i] { get { return i; } }
        public int this[string s] { get { return 0; } }
        /// <summary>
        /// Gives GetSignature an out, a ref and a params parameter to flag, plus one plain
        /// parameter.
        /// </summary>
        public void Move(int dx, out int x, ref Outer.Inner inner, params int[] rest) { x = dx; }
        public void Move(string where) { }
        public static Outer Create() { return new Outer(); }
        [Description("Fires on change")]
        public event EventHandler Changed;
    }

    public class Widget : Component
    {
        [Category("Look"), Description("The shade")]
        public Shade Shade { get; set; }
        [Category("Look")]
        public string Caption { get; set; }
        [Category("Data")]
        public int Count { get; set; }
        /// <summary>
        /// Hidden is not browsable, and Host has no category, so it falls into Misc.
        /// </summary>
        [Browsable(false)]
        public int Hidden { get; set; }
        public Control Host { get; set; }
        /// <summary>
        /// The values set here are reported as default values.
        /// </summary>
        public Widget() { Shade = Shade.Dark; Caption = "hi"; Count = 7; }
    }
}

namespace Sample.Shared
{
    public class Twin { }
}

namespace Other
{
    public class Pen
    {
        /// <summary>
        /// With no parameterless constructor, Pen's default values can't be read.
        /// </summary>
        public Pen(int width) { }
        public Sample.Shapes.Shade Shade { get; set; }
    }

    public class Tally
    {
        /// <summary>
        /// Names whose ids collide, so the ids are checked for staying distinct.
        /// </summary>
        public int Count85593898 { get; set; }
        public int Count85593899 { get; set; }
    }

    public class Größe { public int Maß; }
}
