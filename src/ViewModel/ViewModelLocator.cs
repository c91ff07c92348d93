/*
 * Registers MainViewModel with the MvvmLight SimpleIoc container and routes the common service
 * locator to it, so Main resolves the container's instance.
 */
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace Evnodor.ViewModel
{
    public class ViewModelLocator
    {
        private static ViewModelLocator _instance;

        /// <summary>
        /// Lazily creates one shared locator on first access.
        /// </summary>
        public static ViewModelLocator Instance => _instance ?? (_instance = new ViewModelLocator());
      
        public ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            SimpleIoc.Default.Register<MainViewModel>();
        }

        public MainViewModel Main
        {
            get
            {
                // SimpleIoc hands back the same default instance on every call.
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }
      
        public static void Cleanup()
        {
         
        }
    }
}
