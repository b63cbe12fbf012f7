/*
 * Holds a user's request count for today alongside the daily request limit.
 */
namespace LandaDex.Models
{
    public class UserData
    {
        public int DailyRequests { get; set; }
        public int MaxRequestsPerDay { get; set; }
    }
}
