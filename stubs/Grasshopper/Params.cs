// Stand-in for Grasshopper's parameters (not served here): each parameter holds a data tree,
// collects it from its sources or from the data set on it, and turns every item into its own type as
// it arrives; a failed conversion is an error message on the component that owns the parameter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public abstract class GH_Param : GH_DocumentObject
    {
        protected GH_Param(GH_InstanceDescription tag)
            : base(tag.Name, tag.NickName, tag.Description, tag.Category, tag.SubCategory)
        {
        }

        protected GH_Param(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
        }

        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public List<GH_Param> Sources { get; } = new List<GH_Param>();

        /// <summary>
        /// Data set on the parameter itself, as it was given; a default value lands here too.
        /// </summary>
        public GH_Structure<object> PersistentData { get; } = new GH_Structure<object>();

        /// <summary>
        /// The data of the current solution, converted to this parameter's type.
        /// </summary>
        public GH_Structure<object> VolatileData { get; } = new GH_Structure<object>();

        public virtual string TypeName => Name;

        internal GH_Component Owner { get; set; }

        public void AddSource(GH_Param source)
        {
            Sources.Add(source);
        }

        public void SetPersistentData(params object[] values)
        {
            PersistentData.Clear();
            PersistentData.AppendRange(values, new GH_Path(0));
        }

        /// <summary>
        /// Takes the data of the sources when wired, else the persistent data. A free-standing
        /// source (a panel, say) is solved first.
        /// </summary>
        public void CollectData()
        {
            foreach (var source in Sources.Where(s => s.Owner == null)) source.CollectData();
            VolatileData.Clear();
            var trees = Sources.Count > 0 ? Sources.Select(s => s.VolatileData).ToList() : new List<GH_Structure<object>> { PersistentData };
            foreach (var tree in trees)
            {
                foreach (var path in tree.Paths)
                {
                    VolatileData.EnsurePath(path);
                    foreach (object item in tree.get_Branch(path)) Append(item, path);
                }
            }
        }

        internal bool Append(object item, GH_Path path)
        {
            if (item != null && !Convert(item, out item))
            {
                (Owner ?? (GH_DocumentObject)this).AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    $"Data conversion failed from {TypeNameOf(item)} to {TypeName}");
                return false;
            }
            VolatileData.Append(item, path);
            return true;
        }

        protected abstract bool Convert(object item, out object result);

        internal static string TypeNameOf(object item) => item is IGH_Goo goo ? goo.TypeName : item?.GetType().Name ?? "null";
    }

    /// <summary>
    /// A parameter of goo T: a T stays, anything else goes through a new T's CastFrom, first as it
    /// is and then as the script value of the goo that carries it.
    /// </summary>
    public abstract class GH_PersistentParam<T> : GH_Param where T : class, IGH_Goo
    {
        protected GH_PersistentParam(GH_InstanceDescription tag) : base(tag)
        {
        }

        protected GH_PersistentParam(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
        }

        public override string TypeName => InstantiateT().TypeName;

        protected abstract T InstantiateT();
        protected abstract GH_GetterResult Prompt_Singular(ref T value);
        protected abstract GH_GetterResult Prompt_Plural(ref List<T> values);

        protected override bool Convert(object item, out object result)
        {
            result = item;
            if (item is T) return true;
            T goo = InstantiateT();
            if (!goo.CastFrom(item))
            {
                goo = InstantiateT();
                if (!(item is IGH_Goo carrier) || !goo.CastFrom(carrier.ScriptVariable())) return false;
            }
            result = goo;
            return true;
        }
    }

    public abstract class GH_PersistentGeometryParam<T> : GH_PersistentParam<T> where T : class, IGH_GeometricGoo
    {
        protected GH_PersistentGeometryParam(GH_InstanceDescription tag) : base(tag)
        {
        }

        protected BoundingBox Preview_ComputeClippingBox()
        {
            var box = BoundingBox.Empty;
            foreach (var item in VolatileData.AllData(true).OfType<IGH_PreviewData>()) box.Union(item.ClippingBox);
            return box;
        }

        protected void Preview_DrawMeshes(IGH_PreviewArgs args)
        {
            foreach (var item in VolatileData.AllData(true).OfType<IGH_PreviewData>())
                item.DrawViewportMeshes(new GH_PreviewMeshArgs(args.Display));
        }

        protected void Preview_DrawWires(IGH_PreviewArgs args)
        {
            foreach (var item in VolatileData.AllData(true).OfType<IGH_PreviewData>())
                item.DrawViewportWires(new GH_PreviewWireArgs(args.Display));
        }
    }

    public interface IGH_PreviewArgs
    {
        DisplayPipeline Display { get; }
    }

    public class GH_PreviewArgs : IGH_PreviewArgs
    {
        public GH_PreviewArgs(DisplayPipeline display)
        {
            Display = display;
        }

        public DisplayPipeline Display { get; }
    }

    public class GH_PreviewMeshArgs
    {
        public GH_PreviewMeshArgs(DisplayPipeline pipeline)
        {
            Pipeline = pipeline;
        }

        public DisplayPipeline Pipeline { get; }
    }

    public class GH_PreviewWireArgs
    {
        public GH_PreviewWireArgs(DisplayPipeline pipeline)
        {
            Pipeline = pipeline;
        }

        public DisplayPipeline Pipeline { get; }
    }

    public interface IGH_PreviewData
    {
        BoundingBox ClippingBox { get; }
        void DrawViewportMeshes(GH_PreviewMeshArgs args);
        void DrawViewportWires(GH_PreviewWireArgs args);
    }

    public interface IGH_PreviewObject
    {
        bool Hidden { get; set; }
        bool IsPreviewCapable { get; }
        BoundingBox ClippingBox { get; }
        void DrawViewportMeshes(IGH_PreviewArgs args);
        void DrawViewportWires(IGH_PreviewArgs args);
    }
}

namespace Grasshopper.Kernel.Parameters
{
    /// <summary>
    /// The built-in parameters (integer, number, text, plane, mesh and the rest): each converts
    /// what it receives with its own rule; text becomes GH_String and rectangles GH_Rectangle.
    /// </summary>
    public sealed class Param_Value : GH_Param
    {
        private readonly string typeName;
        private readonly Func<object, object> convert;

        internal Param_Value(string typeName, Func<object, object> convert)
            : base(typeName, typeName, string.Empty, "Params", "Primitive")
        {
            this.typeName = typeName;
            this.convert = convert;
        }

        public override Guid ComponentGuid => Guid.Empty;
        public override string TypeName => typeName;

        internal static object ToInteger(object x) => System.Convert.ToInt32(Plain(x));
        internal static object ToNumber(object x) => System.Convert.ToDouble(Plain(x));
        internal static object ToBoolean(object x) => System.Convert.ToBoolean(Plain(x));
        internal static object ToText(object x) => x as GH_String ?? new GH_String(x.ToString());
        internal static object ToRectangle(object x) => x as GH_Rectangle ?? new GH_Rectangle((Rectangle3d)Plain(x));

        protected override bool Convert(object item, out object result)
        {
            try
            {
                result = convert(item);
                return true;
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                result = null;
                return false;
            }
        }

        private static object Plain(object x) => x is IGH_Goo goo ? goo.ScriptVariable() : x;
    }
}

namespace Grasshopper.Kernel.Special
{
    /// <summary>
    /// A text panel: it puts out its text as one GH_String.
    /// </summary>
    public class GH_Panel : GH_Param
    {
        public GH_Panel() : base("Panel", "Panel", "A text panel", "Params", "Input")
        {
        }

        public override Guid ComponentGuid => new Guid("5A307395-42FA-470E-98EF-CB4DE6009E37");

        public string UserText
        {
            get { return PersistentData.AllData(true).OfType<GH_String>().FirstOrDefault()?.Value; }
            set { SetPersistentData(new GH_String(value)); }
        }

        protected override bool Convert(object item, out object result)
        {
            result = item;
            return item is GH_String;
        }
    }
}
