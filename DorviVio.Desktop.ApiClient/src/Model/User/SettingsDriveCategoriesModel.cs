/*
 * Wrapper holding the list of drive categories.
 */
using System.Collections.Generic;

namespace DorviVio.Desktop.ApiClient.Model.User {
	public class SettingsDriveCategoriesModel {
		public IEnumerable<SettingsDriveCategoryModel> Categories { get; set; }
	}
}
