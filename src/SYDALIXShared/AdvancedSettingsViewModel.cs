/*
 * Gives callers insert, read, update and existence checks for OnPremiseMSA records by handing each
 * call, unchanged, to one OnPremiseMSA instance; every result comes straight from that instance.
 */
using SYDALIXShared.Models;
using System.Collections.Generic;

namespace SYDALIXShared
{
    public class AdvancedSettingsViewModel
    {

        /// <summary>
        /// Created once in the constructor and never replaced, so all four methods work through the
        /// same object.
        /// </summary>
        private readonly OnPremiseMSA onPremise;

        public AdvancedSettingsViewModel()
        {
            onPremise = new OnPremiseMSA();
        }

        public int InsertOnPremise(OnPremiseMSA onPremiseMSA)
        {
            return onPremise.InsertOnPremiseMSA(onPremiseMSA);
        }
        public List<OnPremiseMSA> GetOnPremise()
        {
           return onPremise.GetOnPremise();
        }
        public bool UpdateOnPremise(OnPremiseMSA onPremiseMSA)
        {
           return onPremise.UpdateOnPremise(onPremiseMSA);
        }
        public bool IsOnPremiseExist(OnPremiseMSA onPremiseMSA)
        {
            return onPremise.IsOnPremiseExist(onPremiseMSA);
        }
    }
}
