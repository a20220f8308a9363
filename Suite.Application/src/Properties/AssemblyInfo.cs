// log4net takes its appenders from the log4net section of the program's configuration.
[assembly: log4net.Config.XmlConfigurator(Watch = true)]
