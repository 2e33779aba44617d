// Stand-in for Autodesk Revit's RevitAPI.dll (Revit cannot run here), only the members WelraDex calls:
// the failure-handling API. Nothing in the stand-in posts failures, so preprocessors and the
// FailuresProcessing event are never called here; the types exist for the code that handles them.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Autodesk.Revit.DB
{
    /// <summary>What failure processing goes on with.</summary>
    public enum FailureProcessingResult
    {
        Continue = 0,
        ProceedWithRollBack = 1,
        ProceedWithCommit = 2,
        WaitForUserInput = 3
    }

    /// <summary>The id of a kind of failure, compared by value.</summary>
    public class FailureDefinitionId : IEquatable<FailureDefinitionId>
    {
        public FailureDefinitionId(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }

        public bool Equals(FailureDefinitionId other) => !(other is null) && other.Guid == Guid;
        public override bool Equals(object obj) => Equals(obj as FailureDefinitionId);
        public override int GetHashCode() => Guid.GetHashCode();
        public static bool operator ==(FailureDefinitionId left, FailureDefinitionId right) => left is null ? right is null : left.Equals(right);
        public static bool operator !=(FailureDefinitionId left, FailureDefinitionId right) => !(left == right);

        /// <summary>A fixed id made from the failure's name (the real GUIDs are Revit's).</summary>
        internal static FailureDefinitionId Named(string name)
        {
            using (var md5 = MD5.Create())
                return new FailureDefinitionId(new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name))));
        }
    }

    /// <summary>The failures Revit defines (only those WelraDex names).</summary>
    public static class BuiltInFailures
    {
        public static class SiteFailures
        {
            public static FailureDefinitionId CannotIntersectSiteRegions { get; } = FailureDefinitionId.Named("SiteFailures.CannotIntersectSiteRegions");
        }

        public static class InaccurateFailures
        {
            public static FailureDefinitionId InaccurateRefPlane { get; } = FailureDefinitionId.Named("InaccurateFailures.InaccurateRefPlane");
            public static FailureDefinitionId InaccurateSketchLine { get; } = FailureDefinitionId.Named("InaccurateFailures.InaccurateSketchLine");
            public static FailureDefinitionId InaccurateLine { get; } = FailureDefinitionId.Named("InaccurateFailures.InaccurateLine");
        }

        public static class AnalyticalModelFailures
        {
            public static FailureDefinitionId AnalyticalModelIsIncorrect { get; } = FailureDefinitionId.Named("AnalyticalModelFailures.AnalyticalModelIsIncorrect");
        }

        public static class GeneralFailures
        {
            public static FailureDefinitionId ErrorInSymbolFamilyResolved { get; } = FailureDefinitionId.Named("GeneralFailures.ErrorInSymbolFamilyResolved");
        }

        public static class OverlapFailures
        {
            public static FailureDefinitionId CurvesOverlap { get; } = FailureDefinitionId.Named("OverlapFailures.CurvesOverlap");
        }

        public static class JoinElementsFailures
        {
            public static FailureDefinitionId CannotJoinElementsWarn { get; } = FailureDefinitionId.Named("JoinElementsFailures.CannotJoinElementsWarn");
            public static FailureDefinitionId CannotJoinElementsError { get; } = FailureDefinitionId.Named("JoinElementsFailures.CannotJoinElementsError");
        }

        public static class SweepFailures
        {
            public static FailureDefinitionId CannotDrawSweep { get; } = FailureDefinitionId.Named("SweepFailures.CannotDrawSweep");
        }

        public static class BlendFailures
        {
            public static FailureDefinitionId CannotDrawBlend { get; } = FailureDefinitionId.Named("BlendFailures.CannotDrawBlend");
        }
    }

    /// <summary>Handles the failures of a transaction before Revit does.</summary>
    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    /// <summary>How a transaction's failures are handled.</summary>
    public class FailureHandlingOptions
    {
        internal FailureHandlingOptions()
        {
        }

        internal IFailuresPreprocessor Preprocessor { get; private set; }
        internal bool ClearAfterRollback { get; private set; }

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            Preprocessor = preprocessor;
            return this;
        }

        public FailureHandlingOptions SetClearAfterRollback(bool clearAfterRollback)
        {
            ClearAfterRollback = clearAfterRollback;
            return this;
        }
    }

    /// <summary>A failure posted in a transaction.</summary>
    public class FailureMessageAccessor
    {
        private readonly FailureDefinitionId id;

        internal FailureMessageAccessor(FailureDefinitionId id)
        {
            this.id = id;
        }

        public FailureDefinitionId GetFailureDefinitionId() => id;
    }

    /// <summary>The failures of a transaction being committed.</summary>
    public class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> messages = new List<FailureMessageAccessor>();
        private FailureHandlingOptions options = new FailureHandlingOptions();

        internal FailuresAccessor()
        {
        }

        public IList<FailureMessageAccessor> GetFailureMessages() => new List<FailureMessageAccessor>(messages);
        public void DeleteWarning(FailureMessageAccessor failure) => messages.Remove(failure);
        public void ResolveFailure(FailureMessageAccessor failure) => messages.Remove(failure);
        public FailureHandlingOptions GetFailureHandlingOptions() => options;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) => this.options = options;
    }
}

namespace Autodesk.Revit.DB.Events
{
    /// <summary>What Application.FailuresProcessing hands its handlers.</summary>
    public class FailuresProcessingEventArgs : EventArgs
    {
        private readonly FailuresAccessor failuresAccessor;
        private FailureProcessingResult result = FailureProcessingResult.Continue;

        internal FailuresProcessingEventArgs(FailuresAccessor failuresAccessor)
        {
            this.failuresAccessor = failuresAccessor;
        }

        public FailuresAccessor GetFailuresAccessor() => failuresAccessor;
        public FailureProcessingResult GetProcessingResult() => result;
        public void SetProcessingResult(FailureProcessingResult result) => this.result = result;
    }

    /// <summary>What ControlledApplication.ApplicationInitialized hands its handlers (the sender is the Application).</summary>
    public class ApplicationInitializedEventArgs : EventArgs
    {
        internal ApplicationInitializedEventArgs()
        {
        }
    }
}
