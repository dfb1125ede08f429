/*
 * Holds one parental-control category row for data binding: a count, a percentage, a bar colour,
 * an allow/deny type and an id, each stored through ModelBase.Set. The display name has no setter.
 * Assigning Id looks the id up in the native category maps fetched from the NDK proxy and stores
 * the text in name. IsCategoryAll must be set before Id for the "Todas" label to apply, because
 * the lookup reads it at that moment.
 */
using System;
using PSCCGUIUtilsLib;
using NdkCoreApiLib;
using BridaRex.Utils;

namespace BridaRex.Models.Common.ParentalControl
{
    public class CategoryData : ModelBase
   {
        /// <summary>
        /// ALLOW is 0 and DENY is 1, so type starts at 0.
        /// </summary>
        private enum TYPE { ALLOW, DENY };

        /// <summary>
        /// Filled only by the Id setter, so it stays empty until Id is assigned, even though id
        /// starts at -1.
        /// </summary>
        private string name = "";
        public string Name
        {
            get
            {
                return name;
            }
        }

        public int counter = 0;
        public int Counter
        {
            get
            {
                return counter;
            }
            set
            {
                Set(() => Counter, ref counter, value);
                RaisePropertyChanged("DisplayString");
            }
        }

        public int percent = 0;
        public int Percent
        {
            get
            {
                return percent;
            }
            set
            {
                Set(() => Percent, ref percent, value);
            }
        }

        public string barColor = null;
        public string BarColor
        {
            get
            {
                return barColor;
            }
            set
            {
                Set(() => BarColor, ref barColor, value);
            }
        }

        public int id = -1;
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                Set(() => Id, ref id, value);
                // Recomputed on each Id assignment; a later change to IsCategoryAll does not
                // refresh it.
                name = getCategoryNameByID(value);
            }
        }

        public int type = (int)TYPE.ALLOW;
        public int Type
        {
            get
            {
                return type;
            }
            set
            {
                Set(() => Type, ref type, value);
            }
        }

        public bool isCategoryAll = false;
        public bool IsCategoryAll
        {
            get
            {
                return isCategoryAll;
            }
            set
            {
                Set(() => IsCategoryAll, ref isCategoryAll, value);
            }
        }

        /// <summary>
        /// The all flag or id -1 give the translated "Todas" label. Otherwise the normal map is
        /// tried, then the special map if the first gave no text. The result is empty or null when
        /// no map gives text for the id.
        /// </summary>
        private string getCategoryNameByID(int id)
        {
            INDKVariantMap parentControlNormalCategories;
            string resultCategoryName = "";
            NDKProxy ndkInstance = BridaRex.Utils.NDKProxy.getInstance("BridaRex.dat", true);
            int funRes = 0, catNumber = 0;
            if (IsCategoryAll)
            {
                return Translator.UATranslate("Todas");
            }
            else if (id == -1)
            {
                return Translator.UATranslate("Todas");
            }
            else
            {
                parentControlNormalCategories = ndkInstance.getObject("UA.ParentalControlCategories") as INDKVariantMap;
                if (parentControlNormalCategories != null)
                {
                    funRes = COMUtils.CallMethod(() => { resultCategoryName = parentControlNormalCategories.GetElement(Convert.ToUInt32(id)) as string; });
                    catNumber = parentControlNormalCategories.Count;
                }
                // Null covers both a missing entry and a non-string value, since the cast uses as.
                if (resultCategoryName == null || resultCategoryName.Length == 0)
                {
                    INDKVariantMap parentControlSpecialCategories = ndkInstance.getObject("UA.PaterCtrlCategoriesSpecial") as INDKVariantMap;
                    if (parentControlSpecialCategories != null)
                    {
                        funRes = COMUtils.CallMethod(() => { resultCategoryName = parentControlSpecialCategories.GetElement(Convert.ToUInt32(id)) as string; });
                        catNumber = parentControlSpecialCategories.Count;
                    }
                }
                return resultCategoryName;
            }
        }
    }
}
