using JalleVik.CoreSystems.MasterDatabase;

namespace JalleVik.CoreSystems.Init.Users
{
    public class InitUserMasterData : InitBase
    {
        private EventBinding<OnUserMasterDataInitializeEvent> userMasterDataControllerInitBinding;
        
        public InitUserMasterData()
        {
            userMasterDataControllerInitBinding = new EventBinding<OnUserMasterDataInitializeEvent>();
            
            userMasterDataControllerInitBinding.AddToEventNoArgs(OnInit);
            // Init runs when the master data init event is raised; OnRelease unregisters this same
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
            userMasterDataControllerInitBinding.RemoveFromEventNoArgs(OnInit);
            EventBus<OnUserMasterDataInitializeEvent>.Deregister(userMasterDataControllerInitBinding);
        }
    }
}
