/*
 * Pairs a clicked resource with the worker that will collect it, as one queued job.
 */
using UnityEngine;
using System;

[Serializable]
public class WorkActionModel {
    public Resource _resource;
    public WorkerModel _worker;
    public WorkActionModel(Resource res, WorkerModel worker)
    {
        _resource = res;
        _worker = worker;
    }
}
