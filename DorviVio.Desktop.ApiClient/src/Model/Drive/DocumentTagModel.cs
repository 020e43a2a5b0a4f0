/*
 * Document tag with a numeric id, a name and its category id.
 */
namespace DorviVio.Desktop.ApiClient.Model.Drive {
	public class DocumentTagModel {
		public int Id { get; set; }
		public string Name { get; set; }
		public int CategoryId { get; set; }
	}
}
