/*
 * Resolves its view model from the container, binds to it, and has it initialize each time the
 * page appears.
 */
#region Namespaces

using System;
using Autofac;
using XLabs.Ioc;
using Xamarin.Forms.Xaml;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment;

#endregion

namespace VELTEVEX.PelvoTia.Mobile.Views.MyEquipment
{
	public partial class UpgradePage : BasePage
	{
		#region Fields

		private readonly UpgradeViewModel _viewModel;

		#endregion

		#region Constructors

		public UpgradePage()
		{
			_viewModel = Resolver.Resolve<UpgradeViewModel>();
			// Setting the binding context before InitializeComponent lets the XAML bindings
			// resolve against the view model when loaded.
			BindingContext = _viewModel;

			InitializeComponent();
		}

		#endregion

		#region Life Cycle Methods

		protected async override void OnAppearing()
		{
			base.OnAppearing();

			// Runs on every appearance, so returning to the page reinitializes it.
			await _viewModel.Initialize();
		}

		#endregion
	}
}
