/*
 * Wires the user master data startup step: the constructor hooks the base step's OnInit to the
 * master data init event on the event bus, the OnInit override asks the located
 * UserMasterDataController to initialize, and OnRelease undoes the hook. It declares no
 * dependencies.
 */
using JalleVik.CoreSystems.MasterDatabase;

namespace JalleVik.CoreSystems.Init.Users
{
    public class InitUserMasterData : InitBase
    {
        private EventBinding<OnUserMasterDataInitializeEvent> userMasterDataControllerInitBinding;
        
        public InitUserMasterData()
        {
            userMasterDataControllerInitBinding = new EventBinding<OnUserMasterDataInitializeEvent>();
            
            // The handler is the base implementation, not this override, so raising the event runs
            // InitBase.OnInit directly.
            userMasterDataControllerInitBinding.AddToEventNoArgs(base.OnInit);
            // The step is marked done when the master data init event is raised; OnRelease unregisters this same
            // binding.
            EventBus<OnUserMasterDataInitializeEvent>.Register(userMasterDataControllerInitBinding);
        }

        public override void OnInit()
        {
            LocatorService.GetInstance<UserMasterDataController>().OnInit();
        }
        
        public override void OnRelease()
        {
            base.OnRelease();
            userMasterDataControllerInitBinding.RemoveFromEventNoArgs(base.OnInit);
            EventBus<OnUserMasterDataInitializeEvent>.Deregister(userMasterDataControllerInitBinding);
        }
    }
}
