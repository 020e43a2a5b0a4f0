/*
 * Builds the Tag Documents window around a child Autofac lifetime scope that registers the window
 * as IView. The constructor resolves the view model from that scope, passing in the selected file
 * items and file names. It then binds the files grid and the tag grid to the view model's
 * collections. The scope is disposed when the window closes.
 */
#region

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Autofac;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.TagDocuments;

#endregion

namespace DorviVio.Windows.Explorer.Windows;

/// <summary>
/// Interaction logic for the Tag Documents window.
/// </summary>
public partial class TagDocumentsWindow : DorviVioWindow
{
	#region Fields

	ILifetimeScope lifetimeScope;

	#endregion

	#region Properties

	public TagDocumentsWindowState ViewModel => DataContext as TagDocumentsWindowState;

	#endregion

	#region CTR

	public TagDocumentsWindow(
		IList<object> fileItems,
		IEnumerable<string> fileNames,
		ILifetimeScope resolver)
	{
		InitializeComponent();

		Closed += TagDocumentsWindow_Closed;

		lifetimeScope = resolver.BeginLifetimeScope(CreateIocContainer);

		// Autofac matches each TypedParameter by its declared type, so the two arguments must stay
		// IList<object> and IEnumerable<string> to reach the right constructor parameters.
		DataContext =
			lifetimeScope.Resolve<TagDocumentsWindowState>(
				new TypedParameter(typeof(IList<object>), fileItems),
				new TypedParameter(typeof(IEnumerable<string>), fileNames));

		// The bindings use string paths, so the view model's FileItems and DocumentTagCategories
		// properties must keep these exact names.
		dgFiles.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("FileItems"));
		dgDocumentTags.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("DocumentTagCategories"));
	}

	void CreateIocContainer(ContainerBuilder builder)
	{
		builder.RegisterInstance(this).As<IView>();
	}

	void TagDocumentsWindow_Closed(object sender, EventArgs e)
	{
		// Disposing the scope releases the disposable components resolved from it.
		lifetimeScope.Dispose();
		lifetimeScope = null;
	}

	#endregion
}
