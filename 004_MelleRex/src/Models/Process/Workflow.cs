/*
 * Holds one RoadMap and builds everything derived from it on first access, then caches it. This
 * covers parsed Origin configurations for the input, output and sync settings, blueprint
 * Schematics for the input configurations, a persistence queue set, a folder list and a task queue
 * created with this Workflow. Nothing is rebuilt later, so the cached lists reflect the settings
 * as they were on first read. Blueprints and Folders can be replaced through their setters, while
 * the three configuration lists cannot.
 */
using System.Collections.Generic;
using System.IO;
using MelleRex.Models.Items;
using MelleRex.Models.Source;
using SelreFen;

namespace MelleRex.Models.Process
{
    public class Workflow
    {
        private MelleRex.Models.Workflow.RoadMap workflow;
        private List<Schematics> blueprints;
        private List<Folder> folders;
        private Persistence.Queues queues;
        private List<Origin> inputConfigurations;
        private List<Origin> outputConfigurations;
        private List<Origin> syncConfigurations;
        private Tasks.Queue queue;

        public Workflow(MelleRex.Models.Workflow.RoadMap schema)
        {
            workflow = schema;
        }

        internal MelleRex.Models.Workflow.RoadMap Flow
        {
            get
            {
                return workflow;
            }
        }
        internal Persistence.Queues Queues
        {
            get
            {
                if (queues == null) queues = new Persistence.Queues();
                return queues;
            }
        }
        internal List<Folder> Folders
        {
            get
            {
                if (folders == null) folders = new List<Folder>();
                return folders;
            }
            set
            {
                folders = value;
            }
        }
        internal List<Schematics> Blueprints
        {
            get
            {
                if (blueprints == null)
                {
                    blueprints = new List<Schematics>();
                    string location = Persistence.Basic.BlueprintsFolder;
                    // Each input configuration names a blueprint. For Blueprint "A", the file
                    // built from Path.Combine(BlueprintsFolder, "A") plus .bprt is loaded if it
                    // exists. A configuration whose file is missing is skipped without error, so
                    // this list can be shorter than the configuration list and does not line up
                    // with it by index.
                    workflow.InputSettings.Configurations.ForEach(x =>
                    {
                        if (System.IO.File.Exists($"{Path.Combine(location, x.Blueprint)}.bprt"))
                        {
                            blueprints.Add(new Schematics($"{Path.Combine(location, x.Blueprint)}.bprt"));
                        }
                    });
                }
                return blueprints;
            }
            set
            {
                blueprints = value;
            }
        }

        internal List<Origin> InputConfigurations {
            get {
                if (inputConfigurations == null) {
                    this.inputConfigurations = new List<Origin>();
                    workflow.InputSettings.Configurations.ForEach(config =>
                    {
                        // Unlike Blueprints, there is no existence check here. Every configuration
                        // yields an Origin from ConfigurationFolder combined with Source plus
                        // .xml, in configuration order, and any failure from the Origin
                        // constructor reaches the caller. The output and sync lists below are
                        // built the same way from their own settings.
                        this.inputConfigurations.Add(new Origin(Path.Combine(Persistence.Basic.ConfigurationFolder, config.Source + ".xml")));
                    });
                }
                return this.inputConfigurations;
            }
        }
        internal List<Origin> OutputConfigurations {
            get {
                if (outputConfigurations == null) {
                    this.outputConfigurations = new List<Origin>();
                    workflow.OutputSettings.Configurations.ForEach(config =>
                    {
                        this.outputConfigurations.Add(new Origin(Path.Combine(Persistence.Basic.ConfigurationFolder, config.Source + ".xml")));
                    });
                }
                return this.outputConfigurations;
            }
        }
        internal List<Origin> SyncConfigurations
        {
            get
            {
                if (syncConfigurations == null)
                {
                    this.syncConfigurations = new List<Origin>();
                    workflow.SyncSettings.Configurations.ForEach(config =>
                    {
                        this.syncConfigurations.Add(new Origin(Path.Combine(Persistence.Basic.ConfigurationFolder, config.Source + ".xml")));
                    });
                }
                return this.syncConfigurations;
            }
        }

        internal Tasks.Queue Queue
        {
            get
            {
                if (queue == null)
                {
                    // The queue is given this Workflow itself and is created only once per
                    // Workflow.
                    queue = new Tasks.Queue(this);
                }
                return queue;
            }
        }
    }
}
