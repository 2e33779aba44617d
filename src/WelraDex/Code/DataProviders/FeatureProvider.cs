/*
 * Provider for feature data. Create chooses the concrete provider type from the source value.
 * Cached responses go through the same success handler as live HTTP responses, with preview turned
 * off. Geometry generation starts asynchronous massing generation and returns no follow-up action.
 */
using Autodesk.Revit.Attributes;
using System;

namespace WelraDex
{
    [Transaction(TransactionMode.Manual)]
    class FeatureProvider : DataProvider
    {
        protected bool featureLimitReached;
      
        /// <summary>
        /// Any source not listed falls back to an OSM provider.
        /// </summary>
        public static FeatureProvider Create(ImportType type, Sources source)
        {
            FeatureProvider p;
            switch (source) {
                case Sources.Microsoft: p = new Esri(type, source); break;
                case Sources.Ecopia:    p = new FeatureProvider(type, source); break;
                default:                p = new OSM(type, source); break;
             };

            return p;
        }

        public FeatureProvider(ImportType type, Sources source) : base(type, source)
        {
            featureLimitReached = false;
        }

      

        /// <summary>
        /// showPreview is ignored, and false is always passed on.
        /// </summary>
        protected override void ImportFromCache(string responseBody, bool showPreview)
        {
            OnHttpSuccess(responseBody, false);
        }

        protected override string Server()
        {
             return "https://api.example/pm/api/v3/feature";
        }

        /// <summary>
        /// Returns null because the work runs asynchronously here instead of being handed back as
        /// an action.
        /// </summary>
        protected override Action GenerateGeometry()
        {
            GenerateMassings.Create(importData).AsyncGeneration();
            return null;
        }

    }
}
