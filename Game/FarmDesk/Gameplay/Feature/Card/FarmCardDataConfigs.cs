/*
 * Sets up the data-config base to load FarmCardSO assets and to key each card's DTO by its Id.
 */
namespace FarmDesk.Gameplay.Feature.Card
{
    using JalleVik.CoreSystems.Database;
    using JalleVik.CoreSystems.Database.Services.ResourceSOService;

    public class FarmCardDataConfigs : BaseDataConfigs<FarmCardSO, FarmCardDTO>
    {
        public FarmCardDataConfigs(ISODataLoader<FarmCardSO> loader)
            : base(
                loader,
                so => so.CardDTO.Id,
                so => so.CardDTO)
        {
        }
    }
}
