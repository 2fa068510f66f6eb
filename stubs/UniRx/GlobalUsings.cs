// Stand-in for UniRx's IObservable in scope: Unity's UniRx brings IObservable to files that do not import System.
global using System;
