using System;
using System.Diagnostics;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;
using Newtonsoft.Json.Converters;
using System.Net.Http;
using System.Globalization;
using Autodesk.Revit.UI;
using Document = Autodesk.Revit.DB.Document;
using Element = Autodesk.Revit.DB.Element;
using System.Collections.Generic;
using System.IO;
using View = Autodesk.Revit.DB.View;
using Toposolid = Autodesk.Revit.DB.Toposolid;
using Material = Autodesk.Revit.DB.Material;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using Color = Autodesk.Revit.DB.Color;
using Units = Autodesk.Revit.DB.Units;
using FormatOptions = Autodesk.Revit.DB.FormatOptions;
using Rectangle = Autodesk.Revit.DB.Rectangle;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI;
using Autodesk.Revit.UI.Events;
using System.Windows.Data;
using Autodesk.Revit.DB.Visual;

namespace WelraDex
{
    /// <summary>
    /// WPF binding converter between an internal-unit double and the project's formatted length
    /// text.
    /// </summary>
    [ValueConversion(typeof (double), typeof (string))]
    public class DisplayUnitConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Throws InvalidCastException unless the bound value is a boxed double.
            var val = (double) value;
            return val.ToDisplayUnits ();
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            var val = (string) value; 
            // Text that does not parse comes back as -1 instead of raising a binding error.
            return val.FromDisplayUnitsType ();
        }
    }
    
    public static class WelraDexExtensions
    {
        /// <summary>
        /// Convert value to Project internal units based on the Type
        /// </summary>
        /// <param name="value">Value to be converted based on the unit</param>
        /// <param name="type">Spec Type Id from Forge - can be updated in future based on unit type</param>
        /// <returns></returns>
        public static double ToInternalUnitsType(this double value, ForgeTypeId type = null)
        {
            if (type == null)
            {
                type = SpecTypeId.Length;
            }
            // Converts from whatever unit the project displays for this spec; if lengths are shown
            // in millimetres, 1000 becomes about 3.2808 internal feet.
            FormatOptions fo = App.Units.GetFormatOptions(type);
            return UnitUtils.ConvertToInternalUnits(value, fo.GetUnitTypeId ());
        }
        
        /// <summary>
        /// Convert value to Project internal units based on the Type
        /// </summary>
        /// <param name="value">Value to be converted based on the unit</param>
        /// <param name="fromUnits">Spec Type of value to be converted</param>
        /// <returns></returns>
        public static double ToInternalUnits(this double value, ForgeTypeId fromUnits)
        {
            return UnitUtils.ConvertToInternalUnits(value, fromUnits);
        }
        
        /// <summary>
        /// Convert value from Project internal units to specific unit type
        /// </summary>
        /// <param name="value">Value to be converted based on the unit</param>
        /// <param name="type">Spec Type Id from Forge - can be updated in future based on unit type</param>
        /// <returns></returns>
        public static double FromInternalUnitsType(this double value, ForgeTypeId type = null)
        {
            if (type == null)
            {
                type = SpecTypeId.Length;
            }
            // Inverse of ToInternalUnitsType: 3.2808 internal feet gives about 1000 when the
            // project shows millimetres.
            FormatOptions fo = App.Units.GetFormatOptions(type);
            return UnitUtils.ConvertFromInternalUnits(value, fo.GetUnitTypeId ());
        }

        /// <summary>
        /// Convert value from Project internal units to a display unit
        /// </summary>
        /// <param name="value">Value to be converted from internal units</param>
        /// <param name="toUnits">Spec Type Id of destination - from Forge</param>
        /// <returns></returns>
        public static double FromInternalUnits(this double value, ForgeTypeId toUnits)
        {
            return UnitUtils.ConvertFromInternalUnits (value, toUnits);
        }
        
        /// <summary>
        /// Convert value from Project internal units to display units
        /// </summary>
        /// <param name="value">Value to be converted from internal units</param>
        /// <param name="isInternalUnit">if value is passed in internal units, set this variable to true</param>
        /// <param name="type">Spec Type Id of unit type - default length</param>
        /// <returns></returns>
        public static string ToDisplayUnits(this double value, bool isInternalUnit = true, ForgeTypeId type = null)
        {
            if (type == null)
            {
                type = SpecTypeId.Length;
            }
            // Format expects internal units, so a value given in the project's display unit is
            // converted first.
            double val = isInternalUnit ? value : value.ToInternalUnitsType (type);
            FormatValueOptions fOptions = new FormatValueOptions () { AppendUnitSymbol = true };
            // forEditing is false, so the text is the display form with the unit symbol appended.
            return UnitFormatUtils.Format (App.Units, type, val, false, fOptions);
        }
        
        /// <summary>
        /// Convert value from string to internal units
        /// </summary>
        /// <param name="value">Value to be converted to internal units</param>
        /// <param name="type">Spec Type Id of unit type - default length</param>
        /// <returns></returns>
        public static double FromDisplayUnitsType(this string value, ForgeTypeId type = null)
        {
            if (type == null)
            {
                type = SpecTypeId.Length;
            }
            // TryParse yields internal units; the parse error message is discarded.
            var result = UnitFormatUtils.TryParse(App.Units, type, value, out double parsed, out var error);
            // A failed parse yields -1 instead of throwing.
            return result ? parsed : -1;
        }
        
        /// <summary>
        /// Convert value from string to internal units
        /// </summary>
        /// <param name="value">Value to be converted to internal units</param>
        /// <param name="fromUnit">Spec Type Id of unit type that is being converted from - default length</param>
        /// <param name="type">Spec Type Id of unit type that is being converted to - default length</param>
        /// <returns></returns>
        public static double FromDisplayUnits(this string value, ForgeTypeId fromUnit, ForgeTypeId type = null)
        {
            if (type == null)
            {
                type = SpecTypeId.Length;
            }
            // A private Units object makes the text be read in fromUnit whatever the project
            // settings are. The result is still in internal units, and the Imperial base only
            // supplies formats for other specs.
            Units units = new Units (UnitSystem.Imperial);
            FormatOptions fo = new FormatOptions (fromUnit);
            units.SetFormatOptions (type, fo);
            var result = UnitFormatUtils.TryParse(units, type, value, out double parsed, out var error);
            return result ? parsed : -1;
        }

        /// <summary>
        /// Using this function to parse revit values as Revit always uses invariant cultures 
        /// </summary>
        /// <param name="val"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public static string ToStringInvariant(this double val, string format = null)
        {
            if (format == null) return val.ToString (CultureInfo.InvariantCulture);
            else return val.ToString (format, CultureInfo.InvariantCulture);
        }
        
        /// <summary>
        /// Converts an xyz to a uv
        /// </summary>
        /// <param name="point">XYZ Point</param>
        /// <returns></returns>
        public static UV ToUV(this XYZ point)
        {
            // Z is dropped.
            return new UV (point.X, point.Y);
        }

        /// <summary>
        /// Converts a uv into an XYZ 
        /// </summary>
        /// <param name="uv">UV Point</param>
        /// <returns></returns>
        public static XYZ ToXYZ(this UV uv)
        {
            // Z is set to 0, so ToUV followed by ToXYZ flattens a point onto the XY plane.
            return new XYZ (uv.U, uv.V, 0);
        }
        
        /// <summary>
        /// Returns true if both strings are equal
        /// </summary>
        /// <param name="val"></param>
        /// <param name="compared"></param>
        /// <returns></returns>
        public static bool EqualsIgnoreCase(this string val, string compared)
        {
            // Throws NullReferenceException when val is null; a null compared string gives false.
            return val.Equals (compared, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Gets the active 3D view or another usable 3D view in the document
        /// </summary>
        /// <param name="doc">Revit Doc</param>
        /// <returns>Usable 3D View, or null if none exists</returns>
        public static View3D Get3dView(this Document doc)
        {
            var view = doc.ActiveView;
            // The active view is accepted even with a section box or crop; other views must have
            // neither.
            if (view?.GetType () == typeof (View3D))
            {
                if (!view.IsTemplate && !((View3D) view).IsLocked) return (View3D) view;
            }

            FilteredElementCollector collector = new FilteredElementCollector(doc)
                                                .OfClass(typeof (View3D));
			
            // Returns the first match in collector order. Templates and locked views are skipped
            // because locked views cannot be reoriented.
            foreach ( View3D view3D in collector ) 
            {
                if (!view3D.IsTemplate && !view3D.IsLocked && !view3D.IsSectionBoxActive && !view3D.CropBoxActive) return view3D;
            }

            return null;
        }

        /// <summary>
        /// Sets the revit view to a style that supports roads displaying with colour
        /// </summary>
        /// <param name="view">View3D item</param>
        public static void SetViewStyle(View3D view)
        {
            // Both values are raw integer settings. A view that rejects them is logged and
            // reported, and the caller carries on with the view unchanged.
            try
            {
                // display style
                view.get_Parameter (BuiltInParameter.MODEL_GRAPHICS_STYLE).Set (2);
                // discipline
                view.get_Parameter (BuiltInParameter.VIEW_DISCIPLINE).Set (6);
            }
            catch (Exception e)
            {
                Logger.Log(e, Logger.Type.DEBUG);
                PMMessages.ShowWarning ("WelraDex was unable to automatically change the 3D view to use the recommended display settings. To avoid this please change your current view to a 3D view without read-only settings or other restrictions.", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Sets the document to use an isometric 3D view
        /// </summary>
        /// <param name="doc">Revit doc</param>
        /// <param name="fitToScreen">Fits the view to the screen</param>
        /// <param name="resetView">Resets the computer graphics in the view to PM's accepted view</param>
        public static void ChangeTo3DView(this Document doc, bool fitToScreen = true, bool resetView = true)
        {
            // Looked up before the transaction; a new isometric view is created inside it only
            // when none is usable.
            var view3d = Get3dView (doc);
            using (var t = new Transaction (doc, "Change 3D View"))
            {
                t.Start ();
                if (view3d == null)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc);
                    // Precondition: the document must contain a three-dimensional ViewFamilyType,
                    // because vft.Id is read directly.
                    var vft = collector.OfClass (typeof (ViewFamilyType)).Cast<ViewFamilyType> 
                        ().FirstOrDefault (x => x.ViewFamily == ViewFamily.ThreeDimensional);
                    view3d = View3D.CreateIsometric (doc, vft.Id);
                }

                if (resetView)
                {
                    SetViewStyle (view3d);
                }
                
                var orientation = view3d.GetOrientation ();

                if (fitToScreen)
                {
                    // Keeps the eye position and looks straight down the Z axis with +Y up on
                    // screen.
                    view3d.SetOrientation(new ViewOrientation3D(orientation.EyePosition,
                        new XYZ(0.0, 1.0, 0.0),
                        new XYZ(0.0, 0.0, -1.0)
                    ));
                }

                t.Commit();
            }

            // Must come after Commit, because Revit refuses to change the active view while a
            // transaction is open.
            App.UIApplication.ActiveUIDocument.ActiveView = view3d;
            if (fitToScreen)
            {
                // Resolved after the switch, since GetActiveUiView looks up the UIView of whatever
                // view is active now.
                var view = GF.GetActiveUiView(App.UIApplication.ActiveUIDocument);
                view.ZoomToFit ();
            }
            App.UIApplication.ActiveUIDocument.RefreshActiveView ();
        }

        /// <summary>
        /// Returns a new list. For example, [a,b,c,d] with offset 1 gives [b,c,d,a]. An offset at
        /// or beyond Count, or a negative one, returns the items in their original order.
        /// </summary>
        public static IList<T> Rotate<T>(this IList<T> list, int offset)
        {
            return list.Skip (offset).Concat(list.Take(offset)).ToList ();
        }
    }
    
    public static class GF
    {
        private static class PMHttpClient
        {
            /// <summary>
            /// One client is shared by all requests, so connections are reused instead of opened
            /// per call.
            /// </summary>
            private static readonly HttpClient Client = new HttpClient();
            /// <summary>
            /// At most five requests are in flight; further callers wait asynchronously.
            /// </summary>
            private static readonly SemaphoreSlim Semaphore = new SemaphoreSlim(5, 5);

            public static async Task<HttpResponseMessage> GetAsync(string url)
            {
                // ConfigureAwait(false) keeps continuations off the caller's synchronization
                // context, which is what lets DataResponse block on Result from the UI thread.
                await Semaphore.WaitAsync().ConfigureAwait(false);
                try
                {
                    return await Client.GetAsync(url).ConfigureAwait(false);
                }
                finally
                {
                    // Released in finally, so a failed request never reduces the available slots.
                    Semaphore.Release();
                }
            }
        }
        
        public static Random random = new Random ();

        public static Sources SourceFromString(string value)
        {
            // Case-sensitive; throws ArgumentException for a name that is not in Sources.
            return (Sources)Enum.Parse(typeof(Sources), value);
        }

        public static void OpenBuyCredits()
        {
            OpenURL ("https://portal.example/?tab=buy&product=revit");
        }

        public static void OpenURL(string url)
        {
            Process.Start (url);
        }

        public static double RandomDouble(double min, double max)
        {
            // Uniform in [min, max). For example, with min 2 and max 5 a draw of 0.5 maps to 3.5.
            return random.NextDouble () * (max - min) + min;
        }

        public static void DisplayInfo(string type, Image selected)
        {
            var name = selected.Name.ToString ();
            var query = @"https://portal.example/pm/api/v3/data?type=" + type + "&source=" + name;
            
            // Blocks the calling thread until the response arrives. A non-success status returns
            // without any message.
            var response = DataResponse(query);
            if (response.IsSuccessStatusCode)
            {
                var result = response.Content.ReadAsStringAsync().Result;
                dynamic parsedResults = GF.JsonParse(result);
                // JsonParse returns false on malformed JSON after showing its own error, so
                // nothing more is reported here.
                if (parsedResults is bool) return;
                var url = (string) parsedResults["info_url"];

                // Only absolute http or https addresses from the response reach Process.Start, so
                // a returned local path or other scheme is never launched.
                if (url != "" && IsWebUrl(url))
                {
                    OpenURL(url);
                }
                else
                {
                    PMMessages.ShowErrorMessage("Unable to retrieve product info.", MessageBoxButton.OK);
                }
            }
        }

        private static bool IsWebUrl(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri)
                   && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        public static void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = (System.Windows.Controls.TextBox) sender;
            // Deferred through the dispatcher so it runs after the focus and mouse handling that
            // would otherwise clear the selection.
            textBox.Dispatcher.BeginInvoke(new Action(() =>
            {
                textBox.SelectAll();
            } ));
        }

        public static string GetTempFileName(string name)
        {
            // The sortable "s" format contains colons, which Windows file names do not allow. The
            // process id separates sessions started in the same second.
            var dt = DateTime.Now.ToString("s").Replace (":", "");
            return name + "-" + dt + "-" + Process.GetCurrentProcess().Id.ToString (); 
        }

        /// <summary>
        /// Whether to bypass using the async version due to deadlock existing
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static HttpResponseMessage DataResponse(string query)
        {
            // Exceptions from the request surface wrapped in AggregateException.
            return PMHttpClient.GetAsync(query).Result;
        }
        
        public static async Task<HttpResponseMessage> DataResponseAsync(string query)
        {
            // Without ConfigureAwait, the continuation resumes on the caller's context.
            return await PMHttpClient.GetAsync(query);
        }

        /// <summary>
        /// Makes nested JSON objects become Dictionary&lt;string, object&gt; and arrays become
        /// List&lt;object&gt;, instead of token types.
        /// </summary>
        private sealed class DictionaryJsonConverter : CustomCreationConverter<IDictionary<string, object>>
        {
            public override IDictionary<string, object> Create(Type objectType)
            {
                return new Dictionary<string, object>();
            }

            public override bool CanConvert(Type objectType)
            {
                // Also claims plain object targets, so untyped members go through this converter.
                return objectType == typeof(object) || base.CanConvert(objectType);
            }

            public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
            {
                if (reader.TokenType == Newtonsoft.Json.JsonToken.StartObject || reader.TokenType == Newtonsoft.Json.JsonToken.Null)
                    return base.ReadJson(reader, objectType, existingValue, serializer);

                if (reader.TokenType == Newtonsoft.Json.JsonToken.StartArray)
                    return serializer.Deserialize(reader, typeof(List<object>));

                // Scalars are read with the serializer's defaults.
                return serializer.Deserialize (reader);
            }
        }

        /// <summary>
        /// On success returns Dictionary&lt;string, object&gt; for objects, object[] for arrays, or
        /// a scalar. On failure returns the boolean false.
        /// </summary>
        public static dynamic JsonParse(string json)
        {
            try
            {
                var serializer = GetJavaScriptSerializer();
                return serializer.DeserializeObject(json);
            }
            // parse failed due to invalid json
            catch (Exception ex)
            {
                PMMessages.ShowErrorMessage(ex, 
                    "Error parsing returned data. Please try again or contact support if the issue persists.", 
                    MessageBoxButton.OK);
                return false;
            }
        }
        
        /// <summary>
        /// Verifies if the Material Name is unique and if so then returns this name else returns the next instance of the name
        /// device_2 will return device_2 if not alraedy present and device_31 if device_3 is already present in the project
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="name">Desired name for the material</param>
        /// <param name="number">Name number to add to PM String</param>
        /// <returns>Name that is not present in the document</returns>
        public static string UniqueMatName(Document doc, string name, int number = 0)
        {
            // The number is appended with no separator: if "device_3" is taken, the next tries are
            // "device_31", then "device_32". Recursion depth grows by one per taken name.
            string mod = number != 0 ? name + number.ToString () : name;
            if (Material.IsNameUnique (doc, mod))
            {
                return mod;
            }

            return UniqueMatName (doc, name, number + 1);
        }

        public static string MD5Hash(string input)
        {
            StringBuilder hash = new StringBuilder();
            using (var md5Provider = new MD5CryptoServiceProvider())
            {
                // Hashed as UTF-8 bytes. Each byte becomes two lowercase hex digits, so the result
                // is always 32 characters.
                byte[] bytes = md5Provider.ComputeHash(new UTF8Encoding().GetBytes(input));

                for (int i = 0; i < bytes.Length; i++)
                {
                    hash.Append(bytes[i].ToString("x2"));
                }
            }

            return hash.ToString();
        }

        /// <summary>
        /// Area centroid of a closed polygon in the XY plane by the shoelace formula. The Z of the
        /// inputs is ignored and the result has Z 0.
        /// </summary>
        public static XYZ GetCentroid(List<XYZ> poly)
        {
            double accumulatedArea = 0.0f;
            double centerX = 0.0f;
            double centerY = 0.0f;

            // j trails i and starts at the last vertex, so the closing edge from last to first is
            // included.
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                var temp = poly[i].X * poly[j].Y - poly[j].X * poly[i].Y;
                accumulatedArea += temp;
                centerX += (poly[i].X + poly[j].X) * temp;
                centerY += (poly[i].Y + poly[j].Y) * temp;
            }

            // Collinear points, fewer than three points, or an empty list give near-zero area and
            // return the origin instead of dividing by zero.
            if (Math.Abs(accumulatedArea) < 1E-7f)
                return XYZ.Zero;

            // The sum is twice the signed area, so multiplying by 3 gives the 6A divisor. For the
            // unit square (0,0),(1,0),(1,1),(0,1), the area sums to -2 and centerX and centerY to
            // -3 each, so -3 / -6 = 0.5. The sign cancels, so either winding works.
            accumulatedArea *= 3f;
            return new XYZ (centerX / accumulatedArea, centerY / accumulatedArea, 0);
        }

        public static UIView GetActiveUiView(UIDocument uidoc)
        {
            Document doc = uidoc.Document;

            // Current view
            View view = doc.ActiveView;
            
            // All the views that are open in the UI
            IList<UIView> uiviews = uidoc.GetOpenUIViews();


            // Stays null when no open UIView matches the active view.
            UIView uiview = null;
            foreach (UIView uv in uiviews)
            {
                if (uv.ViewId.Equals(view.Id))
                {
                    uiview = uv;
                    break;
                }
            }

            return uiview;
        }
        
        public static Material CreateMaterial(Document document, string matName, Color color)
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);
            // Matches by exact, case-sensitive name. An existing material keeps its own colour and
            // shading settings.
            Material material = collector.WherePasses(new ElementClassFilter(typeof(Material))).Where(element => element.Name == matName).FirstOrDefault() as Material;

            if (material == null)
            {
                // Creating elements needs an open transaction on the document.
                var id = Material.Create(document, matName);
                material = document.GetElement(id) as Material;
                material.Color = color;
                material.UseRenderAppearanceForShading = true;
            }

            // The appearance asset is found by the material's name, so repeated calls reuse it and
            // its colour is set only when it is first created.
            AppearanceAssetElement appearanceAssetElem = AppearanceAssetElement.GetAppearanceAssetElementByName(document, matName);

            if (appearanceAssetElem == null)
            {
                AppearanceAssetElement advAppearanceAssetElem = GetDefaultAppearanceAssetElement(document);

                // Duplicate and edit
                appearanceAssetElem = advAppearanceAssetElem.Duplicate(matName);

                using (AppearanceAssetEditScope editScope = new AppearanceAssetEditScope(appearanceAssetElem.Document))
                {
                    Asset editableAsset = editScope.Start(appearanceAssetElem.Id);
                    // The cast relies on the generic diffuse property being a four-component
                    // colour, as in the Generic asset this is duplicated from.
                    AssetPropertyDoubleArray4d genericColor = (AssetPropertyDoubleArray4d) editableAsset.FindByName (Generic.GenericDiffuse);
                    genericColor.SetValueAsColor (color);

                    editScope.Commit(true);
                }
            }
            
            // Assigned even when both the material and the asset already existed, so the two are
            // always linked on return.
            material.AppearanceAssetId = appearanceAssetElem.Id;
            return material;
        }

        /// <summary>
        /// Return all elements of a chosen Revit element type in a document
        /// </summary>
        /// <typeparam name="T">Revit Element Type</typeparam>
        /// <param name="doc">Revit Document</param>
        public static IEnumerable<T> GetRevitElements<T>(Document doc) where T : Element
        {
            // Deferred LINQ: nothing is collected until the result is enumerated.
            return new FilteredElementCollector(doc).OfClass(typeof(T))
                                                    .OfType<T>();
        }

        /// <summary>
        /// Creates a unique toposolid type in the document
        /// </summary>
        /// <param name="doc">Revit Document</param>
        /// <returns>Unique Toposolid Type</returns>
        public static ToposolidType GetUniqueToposolidType(Document doc)
        {
            var name = "PM Toposolid";
            // get toposolid types
            var tTypes = GetRevitElements<ToposolidType>(doc);

            var uniqueName = "";
            // Starts at the number of existing types. With three types it tries "PM Toposolid 3",
            // then 4, and so on until no name matches, ignoring case.
            var count = tTypes.Count ();

            while (true)
            {
                var isUnique = true;
                uniqueName = name + " " + count.ToString ();
                // Every clash restarts the scan over all types with the next number.
                foreach (var tType in tTypes)
                {
                    if (tType.Name.EqualsIgnoreCase(uniqueName))
                    {
                        isUnique = false;
                        count++;
                        break;
                    }
                }

                if (isUnique)
                    break;
            }

            // The first existing type is the template for the copy, so the document needs at least
            // one ToposolidType; First throws otherwise.
            var dummy = tTypes.First();
            return (ToposolidType)dummy.Duplicate(uniqueName);
        }

        public static void AddPropertiesToMaterial(Document document, Material material, string imagePath, double imageWidth, double imageHeight, 
            double? imageOffsetX = null, double? imageOffsetY = null)
        {
            // Each call duplicates a new asset named after the material and replaces the
            // material's current asset.
            AppearanceAssetElement advAppearanceAssetElem = GetDefaultAppearanceAssetElement(document);

            //duplicating appearance asset element and adding connected asset
            AppearanceAssetElement appearanceAssetElem = advAppearanceAssetElem.Duplicate(material.Name);

            material.AppearanceAssetId = appearanceAssetElem.Id;

            using (AppearanceAssetEditScope editScope = new AppearanceAssetEditScope(appearanceAssetElem.Document))
            {
                Asset editableAsset = editScope.Start(appearanceAssetElem.Id);
                AssetProperty aProp = editableAsset.FindByName(Generic.GenericDiffuse);

                var connectedAssets = aProp.GetSingleConnectedAsset();

                // The bitmap settings apply only when the diffuse colour has no texture yet; an
                // existing connected asset is left as it is.
                if (connectedAssets == null)
                {
                    aProp.AddConnectedAsset("UnifiedBitmap");

                    connectedAssets = aProp.GetSingleConnectedAsset();

                    var bitmap = connectedAssets.FindByName(UnifiedBitmap.UnifiedbitmapBitmap) as AssetPropertyString;
                    // check etc. https://apidocs.co/apps/revit/2022/P_Autodesk_Revit_DB_Visual_AssetPropertyString_IsValidValue(System_String).htm
                    // path must be https or https for file to be a URI
                    if (bitmap.IsValidValue(imagePath))
                    {
                        bitmap.Value = imagePath;
                    }

                    // Specify the size of the image on the mesh
                    var trepeatx = connectedAssets.FindByName(UnifiedBitmap.TextureURepeat) as AssetPropertyBoolean;
                    // Repeat is off on both axes so the image is placed once instead of tiling.
                    trepeatx.Value = false;

                    // Specify the size of the image on the mesh
                    var trepeaty = connectedAssets.FindByName(UnifiedBitmap.TextureVRepeat) as AssetPropertyBoolean;
                    trepeaty.Value = false;

                    var tlock = connectedAssets.FindByName(UnifiedBitmap.TextureScaleLock) as AssetPropertyBoolean;
                    // Scale lock is off so width and height are applied independently as given.
                    tlock.Value = false;

                    var tscalex = connectedAssets.FindByName(UnifiedBitmap.TextureRealWorldScaleX) as AssetPropertyDistance;
                    tscalex.Value = imageWidth;

                    var tscaley = connectedAssets.FindByName(UnifiedBitmap.TextureRealWorldScaleY) as AssetPropertyDistance;
                    tscaley.Value = imageHeight;

                    // Offsets keep their defaults when not supplied.
                    if (imageOffsetX.HasValue)
                    {
                        var toffsetx = connectedAssets.FindByName(UnifiedBitmap.TextureRealWorldOffsetX) as AssetPropertyDistance;
                        toffsetx.Value = imageOffsetX.Value;
                    }

                    if (imageOffsetY.HasValue)
                    {
                        var toffsety = connectedAssets.FindByName(UnifiedBitmap.TextureRealWorldOffsetY) as AssetPropertyDistance;
                        toffsety.Value = imageOffsetY.Value;
                    }
                }

                editScope.Commit(true);
            }
        }

        public static AppearanceAssetElement GetDefaultAppearanceAssetElement(Document document)
        {
            // One shared base asset per document. It is created from the library's Generic asset
            // on first use and found by name afterwards.
            string assetName = "Welradex Asset";

            var assetElement = AppearanceAssetElement.GetAppearanceAssetElementByName(document, assetName);
            if (assetElement != null) return assetElement;
            
            Autodesk.Revit.DB.Visual.Asset genericAsset =
                document.Application.GetAssets (AssetType.Appearance).First(a => a.Name.EqualsIgnoreCase ("Generic"));
            assetElement = AppearanceAssetElement.Create(document, assetName, genericAsset);
            return assetElement;
        }

        public static Color ParseColor(string colour)
        {
            System.Drawing.Color sysColor;

            try
            {
                // Hex form parsed by FromHtml, such as "#FF0000"; malformed hex throws and returns
                // null below.
                if (colour.StartsWith("#"))
                    sysColor = System.Drawing.ColorTranslator.FromHtml(colour);
                else
                {
                    // Only lowercase "grey" is rewritten, since the framework's colour names spell
                    // it "gray"; "darkgrey" becomes "darkgray".
                    colour = System.Text.RegularExpressions.Regex.Replace(colour, "grey", "gray");
                    sysColor = System.Drawing.Color.FromName(colour);
                    // Unknown names come back with every component 0, so alpha 0 marks them;
                    // Transparent is rejected the same way.
                    if (sysColor.A == 0)
                        return null;
                }
            }
            catch
            {
                return null;
            }

            // Alpha is dropped because the Revit colour holds RGB only.
            return new Color(sysColor.R, sysColor.G, sysColor.B);
        }
        
        public static Window GetWindow(Window window = null)
        {
            if (window == null)
            {
                // A new window sizes to its content and cannot be resized.
                window = new Window
                {
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ResizeMode = ResizeMode.NoResize
                };
            }

            var main = App.GetRevitWindow();
            // Owning the window by the Revit main window keeps it in front of Revit; with no main
            // window it stays unowned.
            if (main != null) window.Owner = main;
            
            // Every call adds another Escape handler to the window.
            window.KeyUp += (sender, e) =>
            {
               if (e.Key == Key.Escape) window.Close();
            };

            return window;
        }
        
        public static JavaScriptSerializer GetJavaScriptSerializer()
        {
            // Raised from the serializer's default limit so large responses do not throw on
            // length.
            return new JavaScriptSerializer
            {
                MaxJsonLength = int.MaxValue
            };
        }
    }
}
