/*
 * Contract for async initialization plus a boolean-returning handler for its exceptions.
 */
using System;
using System.Threading.Tasks;

namespace Selviria.IoM.UIFramework.Pages;


public interface IInitializable
{
    Task Init();
    bool HandleInitFailure(Exception exception);
}
