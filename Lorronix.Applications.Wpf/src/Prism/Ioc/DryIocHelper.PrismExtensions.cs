using System;
using System.Linq;
using System.Text;
using DryIoc;

namespace Prism.Ioc
{
	/// <summary>
	/// Method extensions for container provider.
	/// </summary>
	public static class IContainerProviderExtensions
	{
		/// <summary>
		/// Performs re-usability validation of container rules. Use only in non-release mode as resolving all services may become very slow.
		/// </summary>
		/// <param name="containerProvider">The container provider.</param>
		public static void ValidateAndThrow(this IContainerProvider containerProvider)
		{
			// The cast only succeeds when the provider is a DryIoc-backed Prism extension; any
			// other provider throws InvalidCastException here.
			var errors = ((IContainerExtension<IContainer>)containerProvider).Instance.Validate();
			if (errors.Any())
			{
				var message = new StringBuilder();
				// Each problem is written as its key on one line and its error on the next, so the
				// exception lists every failure together.
				foreach (var error in errors)
					message.Append(error.Key).AppendLine().Append(error.Value).AppendLine();
				throw new InvalidOperationException(message.ToString());
			}
		}
	}
}
