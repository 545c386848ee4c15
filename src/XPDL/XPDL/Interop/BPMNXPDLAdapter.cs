/*
 * Converts BPMN diagrams to XPDL packages and back. On writing, each pool becomes a
 * WorkflowProcess plus a Pool entry that points at it by identifier, and each embedded sub-process
 * becomes an ActivitySet on that same process, linked through BlockActivity. Reading reverses this
 * by looking processes and sets up by identifier. It throws CannotLoadPackageException when a
 * reference does not resolve or an identifier is not a GUID. ParticipantList is state shared by
 * both directions: writing copies all of it into the package, and reading merges new participants
 * into it.
 */
using System;
using System.Collections.Generic;
using PrireNor.PM.BPMN;
using PrireNor.PM.BusinessEntities.Exceptions;
using PrireNor.PM.XPDL;
using Object = PrireNor.PM.BPMN.Object;

namespace PrireNor.PM.Interop.XPDL
{
    /// <summary>
    /// Maps BPMN diagrams to XPDL 2 packages and back
    /// </summary>
    public class BPMNXPDLAdapter
    {
        /// <summary>
        /// The project's participants, written into each package and gathered from each one read
        /// </summary>
        public List<Participant> ParticipantList { get; set; } = new List<Participant>();

        /// <summary>
        /// Fills an XPDL package from a diagram
        /// </summary>
        /// <param name="diagram">Diagram to map</param>
        /// <param name="package">Package to fill, or null for a new one</param>
        /// <returns>The package</returns>
        public PackageType createXPDLPackageFromBPMNDiagram(BusinessProcessDiagram diagram, PackageType package)
        {
            // A package passed in keeps its existing lists, and participants, processes and pools
            // are appended to them.
            if (package == null)
            {
                package = new PackageType();
            }
            package.Id = diagram.Id.ToString();
            package.Name = diagram.Name;
            package.OnlyOneProcess = diagram.OnlyOneProcess;
            foreach (Participant participant in ParticipantList)
            {
                package.Participants.Add(new ParticipantType { Id = participant.Id.ToString(), Name = participant.Name });
            }
            foreach (Pool pool in diagram.Pools)
            {
                // The process must exist before createActivities runs, because that call adds the
                // ActivitySets of embedded sub-processes to it.
                ProcessType process = new ProcessType { Id = pool.ProcessRef.Id.ToString() };
                process.Activities = createActivities(pool.ProcessRef.GraphicalElements, process);
                package.WorkflowProcesses.Add(process);
                package.Pools.Add(new PoolType
                {
                    Id = pool.Id.ToString(),
                    Name = pool.Name,
                    Process = process.Id,
                    BoundaryVisible = pool.BoundaryVisible,
                    MainPool = pool.MainPool
                });
            }
            return package;
        }

        /// <summary>
        /// Fills a diagram from an XPDL package
        /// </summary>
        /// <param name="package">Package to map</param>
        /// <param name="diagram">Diagram to fill, or null for a new one</param>
        /// <returns>The diagram</returns>
        public BusinessProcessDiagram createBPMNDiagramFromXPDLPackage(PackageType package, BusinessProcessDiagram diagram)
        {
            // This check runs before any assignment, so a diagram passed in is left untouched when
            // the package has no pools.
            if (package.Pools.Count == 0)
            {
                throw new EmptyDocumentException();
            }
            if (diagram == null)
            {
                diagram = new BusinessProcessDiagram();
            }
            // Pools are appended to any the diagram already holds; identifiers must parse as GUIDs
            // or the load stops.
            diagram.Id = toObject(package.Id);
            diagram.Name = package.Name;
            diagram.OnlyOneProcess = package.OnlyOneProcess;
            foreach (PoolType poolType in package.Pools)
            {
                // A pool finds its process by matching PoolType.Process to a WorkflowProcess Id. A
                // dangling reference throws, and a WorkflowProcess that no pool names is never
                // read.
                ProcessType processType = package.WorkflowProcesses.Find(process => process.Id == poolType.Process);
                if (processType == null)
                {
                    throw new CannotLoadPackageException();
                }
                Pool pool = new Pool
                {
                    Id = toObject(poolType.Id),
                    Name = poolType.Name,
                    BoundaryVisible = poolType.BoundaryVisible,
                    MainPool = poolType.MainPool,
                    ProcessRef = new Process { Id = toObject(processType.Id) }
                };
                pool.ProcessRef.GraphicalElements = createElements(processType.Activities, processType);
                diagram.Pools.Add(pool);
            }
            // Participants merge by GUID through Object.Equals, so a known one keeps its existing
            // name. If a package lists the same GUID twice, the first entry is added and the
            // second is skipped.
            foreach (ParticipantType participantType in package.Participants)
            {
                Object id = toObject(participantType.Id);
                if (!ParticipantList.Exists(participant => participant.Id.Equals(id)))
                {
                    ParticipantList.Add(new Participant { Id = id, Name = participantType.Name });
                }
            }
            return diagram;
        }

        /// <summary>
        /// Maps elements to activities; an embedded sub-process adds its own ActivitySet to the process
        /// </summary>
        private List<ActivityType> createActivities(List<GraphicalElement> elements, ProcessType process)
        {
            List<ActivityType> activities = new List<ActivityType>();
            foreach (GraphicalElement element in elements)
            {
                ActivityType activity = new ActivityType { Id = element.Id.ToString(), Name = element.Name };
                if (element is EmbeddedSubProcess)
                {
                    // The activity and its ActivitySet share the element's identifier, which is
                    // how createElements finds the set again. The recursive call runs before Add,
                    // so inner sets come first: for A containing B, ActivitySets holds B, then A.
                    activity.BlockActivity = new BlockActivityType { ActivitySetId = activity.Id };
                    process.ActivitySets.Add(new ActivitySetType
                    {
                        Id = activity.Id,
                        Activities = createActivities(((EmbeddedSubProcess)element).GraphicalElements, process)
                    });
                }
                else if (element is ReusableSubProcess)
                {
                    // A missing DiagramRef or ProcessRef leaves that SubFlow attribute null rather
                    // than throwing.
                    ReusableSubProcess reusable = (ReusableSubProcess)element;
                    activity.Implementation = new ImplementationType
                    {
                        SubFlow = new SubFlowType
                        {
                            Id = reusable.ProcessRef?.Id.ToString(),
                            PackageRef = reusable.DiagramRef?.Id.ToString()
                        }
                    };
                }
                activities.Add(activity);
            }
            return activities;
        }

        /// <summary>
        /// Maps activities to elements; a BlockActivity becomes an embedded sub-process of its ActivitySet
        /// </summary>
        private List<GraphicalElement> createElements(List<ActivityType> activities, ProcessType process)
        {
            List<GraphicalElement> elements = new List<GraphicalElement>();
            foreach (ActivityType activity in activities)
            {
                // Starts as a plain GraphicalElement that the branches below may replace; Id and
                // Name are set afterwards on whichever object was chosen.
                GraphicalElement element = new GraphicalElement();
                if (activity.BlockActivity != null)
                {
                    // The set is searched among all sets of the process, the flat list that
                    // createActivities writes.
                    ActivitySetType activitySet = process.ActivitySets.Find(set => set.Id == activity.BlockActivity.ActivitySetId);
                    if (activitySet == null)
                    {
                        throw new CannotLoadPackageException();
                    }
                    element = new EmbeddedSubProcess { GraphicalElements = createElements(activitySet.Activities, process) };
                }
                else if (activity.Implementation != null && activity.Implementation.SubFlow != null)
                {
                    SubFlowType subFlow = activity.Implementation.SubFlow;
                    ReusableSubProcess reusable = new ReusableSubProcess();
                    // An absent reference stays null, as the ?. on writing produces. The diagram
                    // or process made here holds only the identifier.
                    if (subFlow.PackageRef != null)
                    {
                        reusable.DiagramRef = new BusinessProcessDiagram { Id = toObject(subFlow.PackageRef) };
                    }
                    if (subFlow.Id != null)
                    {
                        reusable.ProcessRef = new Process { Id = toObject(subFlow.Id) };
                    }
                    element = reusable;
                }
                element.Id = toObject(activity.Id);
                element.Name = activity.Name;
                elements.Add(element);
            }
            return elements;
        }

        /// <summary>
        /// Reads an XPDL identifier as an element identity
        /// </summary>
        private Object toObject(string id)
        {
            // Identifiers that Object.ToString writes parse back to equal identities; null or
            // unparsable text throws.
            Guid guid;
            if (!Guid.TryParse(id, out guid))
            {
                throw new CannotLoadPackageException();
            }
            return new Object(guid);
        }
    }
}
