/*
 * Reuses the base relation drawing for path areas, building member ways with the path way
 * generator and labelling both progress bars for paths.
 */
namespace WelraDex
{
    class GenerateRelationPathGeometry : GenerateRelationGeometry
    {
        public GenerateRelationPathGeometry(ImportData importData) : base(importData)
        {
            wayConstructor = new GenerateWayPathGeometry(importData);
        }

        protected override void ShowProgressBar()
        {
            ProgressHelper.ShowProgress("Drawing Path Areas", "{0} of {1} path areas generated.", importData.NumRelations, ProgressBar.Preference.Main);
        }

        protected override void ShowSubProgressBar(int numItems)
        {
            ProgressHelper.ShowProgress(null, "{0} of {1} paths generated", numItems, ProgressBar.Preference.Sub);
        }
    }
}
