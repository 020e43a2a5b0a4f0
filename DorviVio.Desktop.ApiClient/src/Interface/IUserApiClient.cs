/*
 * Contract for user-level queries: the SettingsModel tree, the list of drives, and the settings
 * profile.
 */
using DorviVio.Desktop.ApiClient.Model.User;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorviVio.Desktop.ApiClient.Interface {
	public interface IUserApiClient {
		Task<SettingsModel> GetSettings();
		Task<IEnumerable<DriveModel>> GetDrives();
		Task<SettingsProfileModel> GetUserProfile();
	}
}
