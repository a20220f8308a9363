/*
 * Exposes an experiment's configuration together with its chamber view models and the read-only
 * list of chamber views.
 */
using System.Collections.Generic;
using Suite.Infrastructure.Interfaces;
using Suite.Module.RateExperiment.ViewModels;
using Suite.Module.RateExperiment.Views;

namespace Suite.Module.RateExperiment.Models
{
	public interface IRateExperiment
	{
		IExperimentConfiguration ExperimentConfiguration { get; set; }

		IList<ChamberViewModel> Chambers { get; set; }

		IList<ChamberView> ChamberViews { get; }
	}
}
