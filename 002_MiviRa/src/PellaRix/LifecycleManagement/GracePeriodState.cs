#nullable disable

namespace PellaRix
{

   public enum GracePeriodState
   {
      /// <summary>
      /// Each alias has the value of the member it names, for example Normal == Pending, so a
      /// switch cannot list both.
      /// </summary>
      Pending,
      NoOveruseAllowed = Pending,
      Normal = Pending,

      /// <summary>
      /// Dongle Grace period is active
      /// </summary>
      Active,
      ActiveGracePeriod = Active,
      Overuse = Active,

      /// <summary>
      /// Dongle Grace period has expired
      /// </summary>
      Expired,
      InactiveGracePeriod = Expired,

      Extended,
      ExpiredGracePeriod = Extended,
      Warning = Extended,
   }// end of public enum GracePeriodState

}// end of namespace PellaRix
