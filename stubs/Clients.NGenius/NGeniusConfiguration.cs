// Stand-in for the maker's Clients.NGenius (not served): the N-Genius settings model.
namespace Clients.NGenius.Models
{
    /// <summary>
    /// N-Genius settings
    /// </summary>
    public class NGeniusConfiguration
    {
        public string Host { get; set; }

        public int Port { get; set; }

        public bool Debug { get; set; }
    }
}
