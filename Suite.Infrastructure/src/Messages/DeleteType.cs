/*
 * Lists three kinds of item that a delete can apply to.
 */
namespace Suite.Infrastructure.Messages
{
    using Suite.ServiceAgent;

    public enum DeleteType
    {
      ProfileExperiment,

      Profile,

      AnalyseSettings
    }
}
