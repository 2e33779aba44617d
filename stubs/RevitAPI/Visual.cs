// Stand-in for Autodesk Revit's RevitAPI.dll (Revit cannot run here), only the members WelraDex calls:
// appearance assets of materials (the generic diffuse color and its connected bitmap), as properties
// that can be read back.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Visual;

namespace Autodesk.Revit.DB
{
    /// <summary>An appearance asset kept in a document (what a material's AppearanceAssetId names).</summary>
    public class AppearanceAssetElement : Element
    {
        private readonly Asset asset;

        private AppearanceAssetElement(string name, Asset asset)
        {
            Name = name;
            this.asset = asset;
        }

        public static AppearanceAssetElement GetAppearanceAssetElementByName(Document document, string name)
        {
            return document.Elements.OfType<AppearanceAssetElement>().FirstOrDefault(e => e.Name == name);
        }

        /// <summary>A copy of the asset, kept under the name (which must not be in use).</summary>
        public static AppearanceAssetElement Create(Document document, string name, Asset asset)
        {
            if (GetAppearanceAssetElementByName(document, name) != null)
                throw new Exceptions.ArgumentException("The name " + name + " is already in use.");
            return document.AddElement(new AppearanceAssetElement(name, (Asset)asset.Copy()));
        }

        public AppearanceAssetElement Duplicate(string name) => Create(Document, name, asset);

        /// <summary>The asset itself (simplified: not a copy).</summary>
        public Asset GetRenderingAsset() => asset;
    }
}

namespace Autodesk.Revit.DB.Visual
{
    /// <summary>The kinds of assets.</summary>
    public enum AssetType
    {
        Appearance = 4
    }

    /// <summary>Property names of the generic appearance schema.</summary>
    public static class Generic
    {
        public static string GenericDiffuse => "generic_diffuse";
    }

    /// <summary>Property names of the unified bitmap schema (a texture).</summary>
    public static class UnifiedBitmap
    {
        public static string UnifiedbitmapBitmap => "unifiedbitmap_Bitmap";
        public static string TextureURepeat => "texture_URepeat";
        public static string TextureVRepeat => "texture_VRepeat";
        public static string TextureScaleLock => "texture_ScaleLock";
        public static string TextureRealWorldScaleX => "texture_RealWorldScaleX";
        public static string TextureRealWorldScaleY => "texture_RealWorldScaleY";
        public static string TextureRealWorldOffsetX => "texture_RealWorldOffsetX";
        public static string TextureRealWorldOffsetY => "texture_RealWorldOffsetY";
    }

    /// <summary>A named property of an asset, which may have an asset connected to it.</summary>
    public class AssetProperty
    {
        private Asset connected;

        internal AssetProperty(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public Asset GetSingleConnectedAsset() => connected;

        /// <summary>Connects a new asset of the schema ("UnifiedBitmap" is the only one the stand-in knows).</summary>
        public void AddConnectedAsset(string schemaId)
        {
            if (schemaId != "UnifiedBitmap")
                throw new Exceptions.ArgumentException("The stand-in does not know the schema " + schemaId + ".");
            connected = new Asset("UnifiedBitmap",
                new AssetPropertyString(UnifiedBitmap.UnifiedbitmapBitmap, ""),
                new AssetPropertyBoolean(UnifiedBitmap.TextureURepeat, true),
                new AssetPropertyBoolean(UnifiedBitmap.TextureVRepeat, true),
                new AssetPropertyBoolean(UnifiedBitmap.TextureScaleLock, true),
                new AssetPropertyDistance(UnifiedBitmap.TextureRealWorldScaleX, 24),
                new AssetPropertyDistance(UnifiedBitmap.TextureRealWorldScaleY, 24),
                new AssetPropertyDistance(UnifiedBitmap.TextureRealWorldOffsetX, 0),
                new AssetPropertyDistance(UnifiedBitmap.TextureRealWorldOffsetY, 0));
        }

        internal virtual AssetProperty Copy()
        {
            var copy = (AssetProperty)MemberwiseClone();
            copy.connected = (Asset)connected?.Copy();
            return copy;
        }
    }

    /// <summary>An asset: a set of named properties.</summary>
    public class Asset : AssetProperty
    {
        private List<AssetProperty> properties;

        internal Asset(string name, params AssetProperty[] properties) : base(name)
        {
            this.properties = properties.ToList();
        }

        public AssetProperty FindByName(string name) => properties.FirstOrDefault(p => p.Name == name);

        internal override AssetProperty Copy()
        {
            var copy = (Asset)base.Copy();
            copy.properties = properties.Select(p => p.Copy()).ToList();
            return copy;
        }
    }

    /// <summary>A color property (red, green, blue, alpha from 0 to 1).</summary>
    public class AssetPropertyDoubleArray4d : AssetProperty
    {
        private double[] values;

        internal AssetPropertyDoubleArray4d(string name, double r, double g, double b, double a) : base(name)
        {
            values = new[] { r, g, b, a };
        }

        public void SetValueAsColor(Color color)
        {
            values = new[] { color.Red / 255.0, color.Green / 255.0, color.Blue / 255.0, values[3] };
        }

        internal override AssetProperty Copy()
        {
            var copy = (AssetPropertyDoubleArray4d)base.Copy();
            copy.values = (double[])values.Clone();
            return copy;
        }
    }

    /// <summary>A text property.</summary>
    public class AssetPropertyString : AssetProperty
    {
        internal AssetPropertyString(string name, string value) : base(name)
        {
            Value = value;
        }

        public string Value { get; set; }

        /// <summary>Simplified: any text is valid.</summary>
        public bool IsValidValue(string value) => value != null;
    }

    /// <summary>A yes/no property.</summary>
    public class AssetPropertyBoolean : AssetProperty
    {
        internal AssetPropertyBoolean(string name, bool value) : base(name)
        {
            Value = value;
        }

        public bool Value { get; set; }
    }

    /// <summary>A distance property (inches for the texture scales and offsets).</summary>
    public class AssetPropertyDistance : AssetProperty
    {
        internal AssetPropertyDistance(string name, double value) : base(name)
        {
            Value = value;
        }

        public double Value { get; set; }
    }

    /// <summary>The edit of an appearance asset element (simplified: the changes go into the element's asset at once; Commit only ends the scope).</summary>
    public class AppearanceAssetEditScope : IDisposable
    {
        private readonly Document document;

        public AppearanceAssetEditScope(Document document)
        {
            this.document = document;
        }

        public bool IsActive { get; private set; }

        public Asset Start(ElementId assetElementId)
        {
            if (!(document.GetElement(assetElementId) is AppearanceAssetElement element))
                throw new Exceptions.ArgumentException("assetElementId is not an appearance asset element.");
            IsActive = true;
            return element.GetRenderingAsset();
        }

        public void Commit(bool updateRenderingAsset)
        {
            if (!IsActive)
                throw new Exceptions.InvalidOperationException("The edit scope is not active.");
            IsActive = false;
        }

        public void Dispose()
        {
            IsActive = false;
        }
    }

    /// <summary>The assets of the application's library: a "Generic" appearance asset.</summary>
    internal static class AssetLibrary
    {
        public static IList<Asset> Appearance()
        {
            return new List<Asset> { new Asset("Generic", new AssetPropertyDoubleArray4d(Generic.GenericDiffuse, 0.8, 0.8, 0.8, 1)) };
        }
    }
}
