/*
 * Lists the kinds of docking pane, one member per pane, valued from zero upward in declaration
 * order.
 */
using Suite.Infrastructure.Interfaces;

namespace Suite.Application.Rate
{
  public enum DockingPaneType
  {
    instrumentsPane,
    calibrationPane,
    experimentPane,
    commentsPane,
    liveDataPane,
    sensorsPane,
    ratesWithinPane,
    ratesBetweenPane,
    rateVSConcentrationPane,
  }
}
