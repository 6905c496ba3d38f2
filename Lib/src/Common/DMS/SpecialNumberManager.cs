/*
 * Keeps the special number list in memory and in the database, and decides for each dialled number
 * which CallAllowedStatus applies. The list is loaded from the database on the first check and
 * replaced whenever SaveSpecialNumbers runs. CheckUpdatedSpecialNumberList compares the stored
 * version string with the one from galvorioSDK and, if they differ, asks dmsService for a new
 * list. The callback saves the list before recording the version, so a failed update keeps the old
 * version and the next check asks again.
 */
using Lib.Common.Calling;
using Lib.Common.DMS;
using Lib.Common.Enums;
using Lib.Common.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using Lib.Common.Provisioning;

namespace Lib.Common.DMS
{
    public class SpecialNumberManager : ISpecialNumberManager
    {
        private List<SpecialNumber> SpecialNumbers;

        private IDatabaseManager databaseManager;
        private IConfigurationManager configurationManager;
        private IDMSService dmsService;
        private IGalvorioSDK galvorioSDK;

        public SpecialNumberManager()
        {
            databaseManager = IoC.Current.Resolve<IDatabaseManager>();
            dmsService = IoC.Current.Resolve<IDMSService>();
            configurationManager = IoC.Current.Resolve<IConfigurationManager>();
            galvorioSDK = IoC.Current.Resolve<IGalvorioSDK>();
        }

        public CallAllowedStatus CheckNumber(string number)
        {
            if(SpecialNumbers == null)
            {
                LoadNumbers();
            }

            // Entries are tried in list order and the first regex match wins. For example, with
            // "^112$" listed before "^1", dialling "112" returns the first entry's action. Action
            // is cast to CallAllowedStatus by its underlying value.
            foreach(SpecialNumber item in SpecialNumbers)
            {
                var r = new System.Text.RegularExpressions.Regex(item.Regex);
                if (r.IsMatch(number))
                {
                    return (CallAllowedStatus)item.Action;
                }
            }
            // A number that matches no entry gets VIA_TALBETOR.
            return CallAllowedStatus.VIA_TALBETOR;
        }

        public void SaveSpecialNumbers(List<SpecialNumber> specialNumbers)
        {
            Logger.Writeline("Saving special numbers");
            SpecialNumbers = specialNumbers;
            databaseManager.CreateTable<SpecialNumber>();
            // DeleteAll runs before Add so the table holds only the new list. A null list leaves
            // the table empty.
            databaseManager.DeleteAll<SpecialNumber>();
            if(SpecialNumbers != null) databaseManager.Add(SpecialNumbers);
        }

        private void LoadNumbers()
        {
            // CreateTable runs before Query so the query has a table to read on a first run.
            databaseManager.CreateTable<SpecialNumber>();

            SpecialNumbers = databaseManager.Query<SpecialNumber>().ToList();
        }

        public void CheckUpdatedSpecialNumberList()
        {
            string specialNumberListVersion = galvorioSDK.GetDMParameter(Constants.DM_COMMON_SPNUMBERLISTVERSION);
            Logger.Writeline("Current specialnumberlist version: app: " + SpecialNumberVersion + ", dms: " + specialNumberListVersion);
            if (SpecialNumberVersion != specialNumberListVersion)
            {
                dmsService.UpdateSpecialNumberList(SpecialNumberListUpdated);
            }
        }

        private string SpecialNumberVersion
        {
            get
            {
                return configurationManager.GetString("specialNumberVersion");
            }
            set
            {
                configurationManager.SetString("specialNumberVersion", value);
            }
        }

        private void SpecialNumberListUpdated(SpecialNumberResponse response)
        {
            if (response.Status == ResponseStatus.OK && response.SpecialNumbers != null)
            {
                SaveSpecialNumbers(response.SpecialNumbers);
                // The version is read again from galvorioSDK at save time, not reused from the
                // earlier comparison.
                SpecialNumberVersion = galvorioSDK.GetDMParameter(Constants.DM_COMMON_SPNUMBERLISTVERSION);
            }
        }
    }
}
