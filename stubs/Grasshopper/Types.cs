// Stand-in for Grasshopper's goo types (not served here): the base classes that wrap a value for
// the canvas, and the few built-in goo that JalviRex names.
using GH_IO.Serialization;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo
    {
        bool IsValid { get; }
        string IsValidWhyNot { get; }
        string TypeName { get; }
        string TypeDescription { get; }
        IGH_Goo Duplicate();
        object ScriptVariable();
        bool CastFrom(object source);
        bool CastTo<Q>(ref Q target);
        bool Write(GH_IWriter writer);
        bool Read(GH_IReader reader);
    }

    public interface IGH_GeometricGoo : IGH_Goo
    {
        BoundingBox Boundingbox { get; }
        BoundingBox GetBoundingBox(Transform xform);
        IGH_GeometricGoo DuplicateGeometry();
        IGH_GeometricGoo Transform(Transform xform);
        IGH_GeometricGoo Morph(SpaceMorph xmorph);
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected T m_value;

        protected GH_Goo()
        {
        }

        protected GH_Goo(GH_Goo<T> other)
        {
            if (other != null) m_value = other.m_value;
        }

        public virtual T Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public abstract bool IsValid { get; }
        public virtual string IsValidWhyNot => IsValid ? string.Empty : "Invalid " + TypeName;
        public abstract string TypeName { get; }
        public abstract string TypeDescription { get; }
        public abstract IGH_Goo Duplicate();
        public abstract override string ToString();
        public virtual object ScriptVariable() => Value;
        public virtual bool CastFrom(object source) => false;

        /// <summary>
        /// Hands out the value itself when it is a Q.
        /// </summary>
        public virtual bool CastTo<Q>(ref Q target)
        {
            if (!(Value is Q value)) return false;
            target = value;
            return true;
        }

        public virtual bool Write(GH_IWriter writer) => true;
        public virtual bool Read(GH_IReader reader) => true;
    }

    public abstract class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo
    {
        public abstract BoundingBox Boundingbox { get; }
        public abstract BoundingBox GetBoundingBox(Transform xform);
        public abstract IGH_GeometricGoo DuplicateGeometry();
        public abstract IGH_GeometricGoo Transform(Transform xform);
        public abstract IGH_GeometricGoo Morph(SpaceMorph xmorph);
    }

    /// <summary>
    /// The shared shape of the built-in goo: a value, valid when present.
    /// </summary>
    public abstract class GH_ValueGoo<T> : GH_Goo<T>
    {
        protected GH_ValueGoo(T value)
        {
            m_value = value;
        }

        /// <summary>
        /// Validity here only asks for a non-null value, so a GH_Rectangle, whose value is a
        /// struct, always counts as valid. Grasshopper's own geometry goo, such as GH_Mesh and
        /// GH_Brep, also require the geometry itself to be valid.
        /// </summary>
        public override bool IsValid => m_value != null;
        public override string TypeDescription => TypeName;
        public override string ToString() => m_value?.ToString() ?? string.Empty;
    }

    public class GH_String : GH_ValueGoo<string>
    {
        public GH_String(string text) : base(text)
        {
        }

        public override string TypeName => "Text";
        public override IGH_Goo Duplicate() => new GH_String(Value);
    }

    public class GH_Brep : GH_ValueGoo<Brep>
    {
        public GH_Brep(Brep brep) : base(brep)
        {
        }

        public override string TypeName => "Brep";
        public override IGH_Goo Duplicate() => new GH_Brep(Value);
    }

    public class GH_Mesh : GH_ValueGoo<Mesh>
    {
        public GH_Mesh(Mesh mesh) : base(mesh)
        {
        }

        public override string TypeName => "Mesh";
        public override IGH_Goo Duplicate() => new GH_Mesh(Value);
    }

    public class GH_Rectangle : GH_ValueGoo<Rectangle3d>
    {
        public GH_Rectangle(Rectangle3d rectangle) : base(rectangle)
        {
        }

        public override string TypeName => "Rectangle";
        public override IGH_Goo Duplicate() => new GH_Rectangle(Value);
    }
}
