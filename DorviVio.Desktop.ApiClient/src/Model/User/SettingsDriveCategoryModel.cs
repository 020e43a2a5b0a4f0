/*
 * Drive category id paired with its color as a string.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public class SettingsDriveCategoryModel {
		public int Id { get; set; }
		public string Color { get; set; }
	}
}
