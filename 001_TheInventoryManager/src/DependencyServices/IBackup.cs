/*
 * Contract for a service listing backup file names under a path.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TheInventoryManager.DependencyServices
{
    public interface IBackup
    {
       Task<List<string>> GetListOfBackFiles(string filePath);
    }
}
