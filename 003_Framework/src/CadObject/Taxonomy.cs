/*
 * Builds an in-memory part taxonomy from an XML search response: vendors sorted by name,
 * categories grouped by cat_name, and families indexed by numeric id. LoadTaxonomy must run before
 * IdToFamily or MapCommonProperties can find anything. LoadTaxonomy fills the static arrays,
 * totals the part counts for each category, assigns category- or family-specific property names
 * that hold a part's value and rating, and then sends TaxonomyLoaded. MapCommonProperties later
 * uses a family id to copy the category, family, value and rating onto a DbBase object's system
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework.CadObject;
using System.Xml.Linq;

namespace Framework.CadObject
{
    public class KeyWordSearchResult
    {
        public String OrigSearchString;

        public String CategoryName;

        public String FamilyName;

        public int CategoryId;

        public int MatchCount;

        public Props BestProps = new Props();

        public String BestPartNumber;

        public bool FullInfoAvailable;
    }

    public class FamilyAttrValue
    {
        public String Id;

        public String Value;
    }

    /// <summary>
    /// The attributes of a family come in two forms: the list of names and what appear to be value links (i.e. id-name pairs).
    /// The names are typically handled as metadata while the linked name-value pairs are chosen for inclusion as search 
    /// parameters for family searches.
    /// </summary>
    public class FamilyAttr
    {
        public String Id;

        public String Name;

        /// <summary>
        /// Not filled by LoadTaxonomy; left null unless set elsewhere.
        /// </summary>
        public FamilyAttrValue[] Values;
    }

    public class Family
    {
        public String FamilyName;

        public Category Cat;

        public int Id;

        public int TotalCount;

        public int FullInfoCount;

        public FamilyAttr[] Attrs;

        /// <summary>
        /// An empty string means no family-level override, and MapCommonProperties then falls back
        /// to the category's property name.
        /// </summary>
        public String ValuePropName = "";

        public String RatingPropName = "";
    }

    public class Category
    {
        public String CatName;

        public int AllFamilyCount;

        public int FullInfoFamilyCount;

        public int AllPartTotal;

        public int FullInfoPartTotal;

        public List<Family> Families = new List<Family>();

        public String ValuePropName = "";

        public String RatingPropName = "";
    }

    public class Folder
    {
        public String Name;
        public String FullPath;

        public String Source;
    }

    /// <summary>
    /// Array.Sort in LoadTaxonomy orders vendors through this comparison.
    /// </summary>
    public class Vendor : IComparable
    {
        public String VendorName;

        public String VendorId;

        int IComparable.CompareTo(Object obj)
        {
            Vendor v = obj as Vendor;
            // A non-Vendor argument compares as equal rather than throwing.
            if (v == null) { return 0; }

            // Uses culture-sensitive string.Compare, which orders a null VendorName before any
            // other name.
            return string.Compare(this.VendorName, v.VendorName);
        }
    }

    /// <summary>
    /// This class wraps the Categories and Families defined by a taxonomy search
    /// </summary>
    public static class Taxonomy
    {
        /// <summary>
        /// Filled from the grouping dictionary, so it holds one entry per distinct cat_name.
        /// </summary>
        public static Category[] Categories;

        public static Vendor[] Vendors;

        public static bool TaxonomyLoaded = false;

        /// <summary>
        /// Family id to Family. A later load with the same id overwrites that entry.
        /// </summary>
        private static Dictionary<int, Family> _idFamilyMap = new Dictionary<int, Family>();

        /// <summary>
        /// Unpack the data from the xml element and build out the data structures to support searches.
        /// </summary>
        /// <param name="root"></param>
        public static void LoadTaxonomy(XElement root)
        {
            // A null root returns quietly, so the Exception on the next check never fires.
            if (ReferenceEquals(root, null)) { return; }

            Dictionary<String, Category> catMap = new Dictionary<string, Category>();

            if (root == null) { throw new Exception("LoadTaxonomy: Root == null"); }
            // Throws when the root element is not named "response". Vendors are optional, but a
            // missing categories element throws further down.
            if (root.Name != "response") { throw new Exception("Not a valid search response."); }

            var vendorsElement = root.Element("vendors");
            // When the vendors element is absent, Vendors keeps whatever an earlier load left in
            // it.
            if (vendorsElement != null)
            {
                var vendors = vendorsElement.Elements("vendor");
                int count = vendors.Count();
                // A vendor element missing id or vendor_name makes .Value throw
                // NullReferenceException mid-loop.
                Vendors = new Vendor[count];

                XElement[] vendorArray = vendors.ToArray();


                for (int i = 0; i < count; i++)
                {
                    String id = vendorArray[i].Element("id").Value;
                    String name = vendorArray[i].Element("vendor_name").Value;

                    Vendor v = new Vendor() { VendorId = id, VendorName = name };
                    Vendors[i] = v;
                }
                Array.Sort(Vendors);
            }

            var categoriesElement = root.Element("categories");
            if (categoriesElement == null) { throw new Exception("No categories element."); }

            IEnumerable<XElement> categories = categoriesElement.Elements("category");
            int total = categories.Count();

            XElement[] catArray = categories.ToArray();

            // Each category element describes one family. Elements that share a cat_name are
            // grouped under one Category object.
            for (int i = 0; i < total; i++)
            {
                String categoryId = catArray[i].Element("id").Value;
                String catName = catArray[i].Element("cat_name").Value;
                String familyName = catArray[i].Element("family_name").Value;
                String dkCount = catArray[i].Element("dk_parts").Value;
                String fullInfoCount = catArray[i].Element("full_info_parts").Value;

                Category cat;
                if (catMap.ContainsKey(catName))
                {
                    cat = catMap[catName];
                }
                else
                {
                    cat = new Category();
                    cat.CatName = catName;
                    catMap[catName] = cat;
                }

                Family family = new Family();
                family.FamilyName = familyName;
                family.Cat = cat;
                // The element's id becomes the family id, and int.Parse throws FormatException on
                // non-numeric text, as it does for the two counts.
                family.Id = int.Parse(categoryId);

                family.TotalCount = int.Parse(dkCount);
                family.FullInfoCount = int.Parse(fullInfoCount);

                cat.Families.Add(family);
                _idFamilyMap[family.Id] = family;
            }

            Categories = new Category[catMap.Count];
            for (int i = 0; i < catMap.Count; i++)
            {
                Category thisCat = catMap.ElementAt(i).Value;

                thisCat.AllFamilyCount = 0;
                thisCat.FullInfoFamilyCount = 0;
                thisCat.AllPartTotal = 0;
                thisCat.FullInfoPartTotal = 0;

                // Totals are reset and recomputed. For families with counts 100/40 and 50/0, this
                // gives AllFamilyCount 2, AllPartTotal 150, FullInfoFamilyCount 1 and
                // FullInfoPartTotal 40.
                foreach (Family family in thisCat.Families)
                {
                    thisCat.AllFamilyCount++;
                    thisCat.AllPartTotal += family.TotalCount;

                    // Only families with at least one full-info part count toward the full-info
                    // totals.
                    if (family.FullInfoCount > 0)
                    {
                        thisCat.FullInfoFamilyCount++;
                        thisCat.FullInfoPartTotal += family.FullInfoCount;
                    }
                }

                Categories[i] = thisCat;
            }

            // The logic of what constitutes the value of a part varies widely by category 
            if (catMap.ContainsKey("Resistors"))
            {
                Category cat = catMap["Resistors"];
                cat.ValuePropName = "RESISTANCE (OHMS)";
                cat.RatingPropName = "POWER (WATTS)";

                for (int i = 0; i < cat.Families.Count; i++)
                {
                    Family family = cat.Families[i];
                    // This family overrides only the rating name; its value still comes from the
                    // category's RESISTANCE (OHMS).
                    if (family.FamilyName == "Networks, Arrays") { family.RatingPropName = "POWER PER ELEMENT"; }
                }
            }

            if (catMap.ContainsKey("Circuit Protection"))
            {
                Category cat = catMap["Circuit Protection"];
                cat.ValuePropName = "Current";
                for (int i = 0; i < cat.Families.Count; i++)
                {
                    Family family = cat.Families[i];
                    // Fuses read their value from a family-level name. Circuit Protection sets no
                    // rating name, so fuses get no rating.
                    if (family.FamilyName == "Fuses")
                    {
                        family.ValuePropName = "Current Rating";
                    }
                }
            }

            if (catMap.ContainsKey("Capacitors"))
            {
                Category cat = catMap["Capacitors"];
                cat.ValuePropName = "CAPACITANCE";
                cat.RatingPropName = "VOLTAGE - RATED";
            }

            if (catMap.ContainsKey("Battery Products"))
            {
                Category cat = catMap["Battery Products"];
                cat.ValuePropName = "VOLTAGE - RATED";
                cat.RatingPropName = "CAPACITY";
            }

            if (catMap.ContainsKey("Crystals and Oscillators"))
            {
                Category cat = catMap["Crystals and Oscillators"];
                cat.ValuePropName = "FREQUENCY";
            }

            if (catMap.ContainsKey("Inductors, Coils, Chokes"))
            {
                Category cat = catMap["Inductors, Coils, Chokes"];
                cat.ValuePropName = "INDUCTANCE";
                cat.RatingPropName = "Q @ FREQ";
            }

            if (catMap.ContainsKey("RF/IF and RFID"))
            {
                Category cat = catMap["RF/IF and RFID"];
                cat.ValuePropName = "FREQUENCY";
            }

            // The flag is set and the message sent only after every structure above has been
            // filled.
            TaxonomyLoaded = true;

            CadFramework.Mapper.SendMessage("TaxonomyLoaded", null);
        }

        /// <summary>
        /// Lookup a family's data by the id used when building requests.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Family IdToFamily(int id)
        {
            if (_idFamilyMap.ContainsKey(id))
            { return _idFamilyMap[id]; }

            return null;
        }

        /// <summary>
        /// Does nothing for an unknown id. Otherwise a family-level property name is used before
        /// the category's, first for the value and then for the rating.
        /// </summary>
        public static void MapCommonProperties(int familyId, DbBase obj)
        {
            Family fam = IdToFamily(familyId);

            if (fam != null)
            {
                obj[SysPropId.SchPartCategory] = fam.Cat.CatName;
                obj[SysPropId.SchPartFamily] = fam.FamilyName;

                if (fam.ValuePropName.Length > 0)
                {
                    // The (String) cast throws InvalidCastException if the property holds a
                    // non-string. A missing value stays null.
                    String val = (String)obj[fam.ValuePropName];

                    obj[SysPropId.SchPartValue] = val;
                }
                else
                {
                    Category cat = fam.Cat;
                    if (cat != null && cat.ValuePropName.Length > 0)
                    {
                        String val = (String)obj[cat.ValuePropName];
                        // The ohm symbol (Greek capital omega) is added only on this category
                        // fallback path. Concatenating it to a null value yields the symbol alone.
                        if (cat.CatName == "Resistors") { val += '\u03A9'; }
                        obj[SysPropId.SchPartValue] = val;
                    }
                }

                // This is potentially overloaded with varying types that AutoPart logic can use to
                // filter the list of choices.
                if (fam.RatingPropName.Length > 0)
                {
                    // Without a family or category rating name, SchPartRating keeps whatever value
                    // it already had.
                    String val = (String)obj[fam.RatingPropName];
                    obj[SysPropId.SchPartRating] = val;
                }
                else
                {
                    Category cat = fam.Cat;
                    if (cat != null && cat.RatingPropName.Length > 0)
                    {
                        String val = (String)obj[cat.RatingPropName];
                        obj[SysPropId.SchPartRating] = val;
                    }
                }
            }
        }
    }
}
