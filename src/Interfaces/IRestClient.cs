using System.Threading.Tasks;

namespace JalsaVan.Interfaces
{
    /// <summary>
    /// Calls to the insurer's server: JSON in, JSON out. A call that the server refuses for an
    /// unknown card or token answers default(T).
    /// </summary>
    public interface IRestClient
    {
        Task<T> GetAsync<T>(string url, bool isShowLoader = true, bool applyEncryption = true, bool isLoadingAllowed = true);

        Task<T> PostAsync<T>(string url, object body, bool isShowLoader = true, bool applyEncryption = true);
    }
}
