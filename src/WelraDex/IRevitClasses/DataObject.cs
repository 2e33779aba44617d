/*
 * Holds an imported element's numeric id, its tags and an optional material, with a flag that
 * Created sets; instances are built from a parsed dictionary or copied from another instance.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace WelraDex
{
    public class DataObject
    {
        public bool imported;

        public long id;

        public Dictionary<string, object> tags;

        public Material material = null;

        public DataObject(Dictionary<string, object> element)
        {
            imported = false;
            // The "id" key must exist, and Convert accepts either a numeric value or a numeric
            // string.
            id = Convert.ToInt64(element["id"]);
            if (element.ContainsKey("tags"))
            {
                tags = (Dictionary<string, object>)element["tags"];
            }
            else
            {
                tags = new Dictionary<string, object>();
            }
        }

        public virtual void UpdateTags()
        { }

        public void Created()
        {
            imported = true;
        }

        public DataObject(DataObject data)
        {
            this.imported = data.imported;
            this.id = data.id;
            // A new dictionary, so tag edits on the copy stay separate; material is not copied and
            // stays null.
            this.tags = new Dictionary<string, object>(data.tags);
        }
        

    }
}
