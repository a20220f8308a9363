using MivetixClientEnv;

namespace SequenceTool.Models
{
    /// <summary>
    /// What a successful check produces and the target runs or stores: the configuration and the
    /// script.
    /// </summary>
    public struct Deployment
    {
        public Deployment(IConfig config, string script)
        {
            Config = config;
            Script = script;
        }

        public IConfig Config { get; private set; }

        public string Script { get; private set; }
    }
}
