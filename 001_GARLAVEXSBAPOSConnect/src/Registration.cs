using System.Reflection;

//Import all SBA related data structures
using Microsoft.BusinessSolutions.SmallBusinessAccounting;



namespace GARLAVEX.SBA.POSConnect
{
    /// <summary>
    ///Handle all the registration work that needs to be done when
    ///this assembly is started up.
    /// </summary>
    public class Registration
    {
        public Registration()
        {
            //No functionality needed here...
        }

        /// <summary>
        /// Invoked when the assembly is loaded.
        /// </summary>
        /// <param name="iSbi">An instance of ISmallBusinessInstance. After it is loaded, use daisy chaining
        /// from this point onwards to access the other SBA intefaces.
        /// </param>
        public void RegisterWithSBA(ISmallBusinessInstance iSbi)
        {

            // Registers the assembly containing this class, so the add-in registers itself rather
            // than whoever calls it.
            iSbi.RegistrationHandler.RegisterAssembly(Assembly.GetExecutingAssembly(), iSbi, true);

       }

        /// <summary>
        /// Invoked before the assembly is unloaded
        /// </summary>
        /// <param name="iSbi"></param>
        public void UnregisterFromSBA(ISmallBusinessInstance iSbi)
        {

            // Unregisters the same assembly that RegisterWithSBA registered, against the instance
            // passed in.
            iSbi.RegistrationHandler.UnregisterAssembly(Assembly.GetExecutingAssembly(), iSbi);

        }
    }
}
