#nullable disable

namespace PellaRix
{

   public enum GracePeriodState
   {
      Pending,

      /// <summary>
      /// Dongle Grace period is active
      /// </summary>
      Active,

      /// <summary>
      /// Dongle Grace period has expired
      /// </summary>
      Expired,

      Extended
   }// end of public enum GracePeriodState

}// end of namespace PellaRix
