namespace FarmDesk.Gameplay.Feature.Hand
{
    /// <summary>
    /// Outcome of one compost attempt: on success the compost actions left, on failure the reason.
    /// </summary>
    public readonly struct CompostResult
    {
        public readonly bool IsSuccess;
        public readonly int CompostRemaining;
        public readonly string ErrorMessage;

        private CompostResult(bool isSuccess, int compostRemaining, string errorMessage)
        {
            this.IsSuccess = isSuccess;
            this.CompostRemaining = compostRemaining;
            this.ErrorMessage = errorMessage;
        }

        public static CompostResult Success(int compostRemaining)
        {
            return new CompostResult(true, compostRemaining, null);
        }

        public static CompostResult Fail(string errorMessage)
        {
            return new CompostResult(false, 0, errorMessage);
        }
    }
}
