namespace dtos.toServer
{
    /// <summary>
    /// Lightweight DTO for saving tutorial progress separately from castle
    /// </summary>
    public class TutorialProgressSaveDTO : BaseToServerDTO
    {
        /// <summary>
        /// Sends only tutorial progress, without the castle data of CastleSaveDTO.
        /// </summary>
        public long castleId;
        public string tutorialProgress;
    }
}
